/*
 * Runs the main window's lifetime: the start-up steps, the handlers that act while it is open, and
 * the shutdown steps. On load, first-run configuration comes first (language choice, profile
 * import or remote configuration, and the setup wizard). Menus and profile settings follow, then
 * the login dialog, the fetch of server-managed updates and peer-to-peer setup. After a system
 * resume, a background worker polls the profile's connection addresses until one resolves, then
 * reinitialises JTAPI and the zones. On closing, settings, call history and layout are saved
 * before the server is told and the Java server is stopped. These steps share the static
 * ProfileConfigurationService.Current.Profile, the cached _profile and the login state.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using C1.WPF;
using C1.WPF.Docking;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Java;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.FieldMappings;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.Logging;
using System.Reflection;
using Sytanex.TORTEDOR.Services.Server;
using Sytanex.TORTEDOR.Services.Server.UpdateManager;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Microsoft.Win32;
using System.Windows.Forms;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// Interaction logic for AppWindow.xaml
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Private flag with no change notification; in this file only
        /// ShowOptionsPasswordDialogEvent writes it.
        /// </summary>
        private bool IsFromLoginWindow { get; set; }

        /// <summary>
        /// Dependency property wrapper. WPF bindings and styles call GetValue and SetValue
        /// directly, so logic added to this getter or setter would not run for them.
        /// </summary>
        public bool IsSupportExpired
        {
            get { return (bool)GetValue(IsSupportExpiredProperty); }
            set { SetValue(IsSupportExpiredProperty, value); }
        }

        /// <summary>
        /// Dependency property wrapper like IsSupportExpired; anything that must react to a change
        /// belongs in property metadata, not in this setter.
        /// </summary>
        public bool IsLicenseRevoked
        {
            get { return (bool)GetValue(IsLicenseRevokedProperty); }
            set { SetValue(IsLicenseRevokedProperty, value); }
        }

        /// <summary>
        /// A plain property over loggedIn with no change notification, so bindings to it do not
        /// refresh when the login result changes.
        /// </summary>
        public bool LoggedIn
        {
            get { return loggedIn; }
            set { loggedIn = value; }
        }

        public bool IsLoadingData
        {
            get { return _isLoadingData; }
            set
            {
                // Notifies only on a real change, so setting the same value twice refreshes no
                // binding.
                if (value != _isLoadingData)
                {
                    _isLoadingData = value;
                    NotifyPropertyChanged("IsLoadingData");
                }
            }
        }

        public string IsLoadingDataMessage
        {
            get { return _isLoadingDataMessage; }
            set
            {
                // String inequality here compares by value, so assigning an equal but separate
                // string raises no notification.
                if (value != _isLoadingDataMessage)
                {
                    _isLoadingDataMessage = value;
                    NotifyPropertyChanged("IsLoadingDataMessage");
                }
            }
        }

        /// <summary>
        /// The shorter twin of InitialConfiguration's wizard check, which the start runs instead.
        /// The wizard is skipped when a server-managed profile has an API path, or when any one of
        /// the three connection fields is set.
        /// </summary>
        private void MainWindow_Initialized(object sender, EventArgs e)
        {
            #region SPECIFIC CUSTOMER IF EMPTY GO FOR CONFIGU

            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.Aco4XWepApiPath))
                    return;
            }
            if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.CUCMPrimaryIP) ||
                !string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.MonitoredDevice) ||
                !string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.AxlPrimaryUrl))
                return;
            #endregion

            // Reached only when no skip condition held; the wizard edits the same profile object
            // that is saved below.
            var wizard = new InitialConfigWizard(ProfileConfigurationService.Current.Profile);
            var wizardDialogResult = wizard.ShowDialog();

            if (wizardDialogResult.HasValue)
            {
                if (!(wizardDialogResult.Value) && wizardDialogResult.HasValue)
                {
                    // Only an explicit false result ends the application, and the return skips the
                    // save below; a true or null result falls through and saves.
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
            }
            ProfileConfigurationService.Current.SaveProfile();
        }

        private bool InitialConfiguration()
        {
            #region SPECIFIC CUSTOMER IF EMPTY GO FOR CONFIGU
            // No saved culture means the language has never been chosen, and that case always ends
            // this process.
            if (string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.Culture))
            {
                var languageSelect = new LanguageSelect();
                var dialogresult = languageSelect.ShowDialog();
                if (dialogresult.HasValue)
                    if (dialogresult.Value)
                    {
                        ProfileConfigurationService.Current.Profile.Culture = languageSelect.GetSelectedLanguage();
                        ProfileConfigurationService.Current.Profile.IsInitial = true;
                        Logger.Log("Restarting app following Language Selection ..",Logger.LEVEL.IMPORTANT);
                        ProfileConfigurationService.Current.SaveProfile();
                        // The culture and IsInitial are saved before the restart, so the new
                        // instance finds a culture and goes on to the first-run branch below.
                        System.Windows.Forms.Application.Restart();
                    }

               // Whether a language was saved and a restart requested, or the dialog was declined
               // or closed, execution reaches this exit with code 0.
               Logger.Log("Exiting System environmen ..", Logger.LEVEL.IMPORTANT);
               Environment.Exit(0);

            }
            // First run only. Declining the import, or a failed import, both fall back to the
            // configure dialog; without an old profile the remote configuration is offered.
            if (ProfileConfigurationService.Current.Profile.IsInitial)
            {
                if (ProfileConfigurationService.Current.IsObsoleteProfileExists())
                {
                    if (
                        CustomMessageBox.ShowYesNo(LanguageService.Current.AppWindowCutomWindowProfileImportContent,
                            LanguageService.Current.AppWindowCutomWindowProfileImportTitle,
                            LanguageService.Current.AppWindowCutomWindowProfileImportYes,
                            LanguageService.Current.AppWindowCutomWindowProfileImportNo) == MessageBoxResult.Yes)
                    {
                        // After a successful import the notes are copied as well, so the imported
                        // profile and its notes arrive together.
                        if (ProfileConfigurationService.Current.LoadObsoleteProfile())
                        {
                            ApplicationConfigurationService.Current.CopyNotes();
                            CustomMessageBox.ShowOK(LanguageService.Current.AppWindowCutomWindowProfileImportSuccesful);
                        }
                        else
                        {
                            CustomMessageBox.ShowOK(LanguageService.Current.AppWindowRemoteConfigErrorMessage,
                                LanguageService.Current.AppWindowRemoteConfigErrorMessageTitle);
                            CheckProfilePassword();
                        }
                    }
                    else
                    {
                        CheckProfilePassword();
                    }
                }
                else
                {
                    ShowRemoteConfigurationWindow();
                }
            }
            #endregion
            
            #region CUSTOMER PREINIT
            // Runs on every start, not only on the first run, and after any import or remote
            // configuration above, so the copied folders match the final profile.
            ApplicationConfigurationService.Current.CopyDataFolders();
            // The constructor read the notes before these copies; read again the ones copied in.
            Sytanex.TORTEDOR.Services.Note.NotesService.Init();
            #endregion

            #region SPECIFIC CUSTOMER IF EMPTY GO FOR CONFIGU
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.Aco4XWepApiPath))
                    return true;
            }
            // Unlike MainWindow_Initialized, this skip needs all three connection fields
            // non-empty; a profile with only the primary IP set still gets the wizard.
            if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.CUCMPrimaryIP))
                if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.MonitoredDevice))
                    if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.AxlPrimaryUrl))
                        return true;
            
            var wizard = new InitialConfigWizard(ProfileConfigurationService.Current.Profile);
            var wizardDialogResult = wizard.ShowDialog();

            if (wizardDialogResult.HasValue)
            {
                // Only a false result exits; true or null clears IsInitial and saves, so the
                // first-run branch does not come back on the next start.
                if (!(wizardDialogResult.Value) && wizardDialogResult.HasValue)
                {
                    Logger.Log("Exiting System environmen ..", Logger.LEVEL.IMPORTANT);
                    Environment.Exit(0);
                    return true;
                }
            }
            ProfileConfigurationService.Current.Profile.IsInitial = false;
            ProfileConfigurationService.Current.SaveProfile(); 
            #endregion
            // Every path that returns gives true, so the caller cannot tell a skipped wizard from
            // a completed one.
            return true;
        }
        
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the method stops here, so no configuration dialogs, login or
            // services are started.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // The first run's language, import or remote configuration, and the wizard while the
            // profile lacks a connection; run once the window is shown, which owns their dialogs.
            InitialConfiguration();
            // A profile imported there replaces the one the window took when it was made.
            if (_profile != ProfileConfigurationService.Current.Profile)
                ReloadProfileEvent(this, EventArgs.Empty);

            #region Initialize Menus

            // Menus are built before LoadProfileSettings, once the profile is final after
            // InitialConfiguration.
            InitializeMenus();
#endregion
            LoadProfileSettings();

            #region LOGIN
            // The credential dialog appears only while either credential is empty; when both are
            // already set, login is skipped and loggedIn keeps its earlier value.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                Logger.Log("Starting application authentication .. ");
                EventManager.RaiseStatusBarStatus(LanguageService.Current.StatusBarStatusStartingAuthentication);

                var credentialDialog = new CredentialDialog(ProfileConfigurationService.Current.Profile);
                credentialDialog.Owner = this;
                var dialogResult = credentialDialog.ShowDialog();

                // Focus goes back to this window after the modal dialog closes.
                this.Focus();

                username = credentialDialog.Username;
                password = credentialDialog.Password;

                // The username is stored before the result is checked, so even a cancelled dialog
                // leaves its value in the service.
                ProfileConfigurationService.Current.CurrentUsername = username;

                // A result other than true, or an empty username or password, closes the window
                // and returns before any server, P2P or power-event setup.
                if (dialogResult != true || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    Logger.Log("Exiting System environmen ..", Logger.LEVEL.IMPORTANT);
                    loggedIn = false;
                    this.Close();
                    return;
                }

                loggedIn = true;
            }
            #endregion

            #region GET UPDATE FROM SERVER MANAGED
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                if (LoggedIn)
                {
                    // Task.Run starts the async call on a pool thread with no captured UI context,
                    // so the blocking Wait here does not deadlock on a continuation waiting for
                    // this thread.
                    var updateInfoTask = Task.Run(async () => await GetUpdateInfoAsync());
                    updateInfoTask.Wait();
                    // Profile settings are loaded again so that values fetched from the server
                    // take effect before P2P setup.
                    LoadProfileSettings();
                }
            }
            #endregion
            InitializeP2PSettings();

            #region GET UPDATE FROM SERVER MANAGED
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                if (LoggedIn)
                {
                    // The update check runs only after P2P setup and only for a logged-in,
                    // server-managed console.
                    UpdateManager.Instance.GetUpdateFromServer(ProfileConfigurationService.Current.Profile);
                }
            }
            #endregion

            Logger.Log("System has started in Prod mode ..", Logger.LEVEL.INFO);

            // SystemEvents is static and keeps this handler, and so the window, alive until
            // MainWindow_Closing removes it.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private void RestartConsoleEvent(object sender, EventArgs e)
        {
            try
            {
                string processName = Process.GetCurrentProcess().ProcessName;
                // The assembly path is wrapped in quotes so a path with spaces reaches the runner
                // as one argument; the process name is not quoted.
                string fileName = "\"" + System.Reflection.Assembly.GetExecutingAssembly().Location + "\"";
                string directory = AppDomain.CurrentDomain.BaseDirectory;
                string cmdRunner = directory + @"CommandRunner.exe";
                Logger.Log(string.Format("Using command runner here : {0} to execute process here {1} and assembly here {2}", cmdRunner, processName, fileName));
                // Arguments are the process name, the quoted assembly path and the configured
                // kill-to-restart interval, in that order, separated by single spaces.
                var psi = new ProcessStartInfo(cmdRunner, string.Format("{0} {1} {2}", processName, fileName, ApplicationConfigurationService.Current.Killtorestartinterval));
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                System.Diagnostics.Process.Start(psi);

            }
            catch (Exception ex)
            {
                // A failed launch is only logged; the current process keeps running either way.
                Logger.Log("RestartConsoleEvent: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        private void CloseAllWindowsEvent(object sender, EventArgs e)
        {
            this.Close();
        }

        private void UpdateInfoEventHandler(object sender, UpdateInfoEventArg e)
        {
            // _isDisplayUpdateWindow stops a second update window while one is open; the Closed
            // handler clears it again.
            if (!_isDisplayUpdateWindow)
            {
                if (e.IsUpdateAvailable)
                {
                    var window = new Sytanex.TORTEDOR.Desktop.Windows.Update(e);
                    window.Closed += (x, ev) => _isDisplayUpdateWindow = false;
                    window.Owner = this;
                    window.Show();
                    _isDisplayUpdateWindow = true;
                    return;
                }
            }
            // Reached when no update is available or an update window is already open; in both
            // cases the menu item is disabled. Once an update window is shown, the early return
            // leaves it enabled.
            menuItemCheckForUpdate.IsEnabled = false;
        }

        private void UpdateDebugMode(Profile profile)
        {
            try
            {
                if (!profile.IsDebugMode)
                {
                    // Locking on the window serialises the mode change with its log line when
                    // several threads call this at once.
                    lock (this)
                    {
                        Logger.AllowDebugMode(false);
                        // The off message is logged at ERROR level and the on message at IMPORTANT
                        // level.
                        Logger.Log("Debug mode in management is Off ..", Logger.LEVEL.ERROR);
                    }
                    return;
                }
                lock (this)
                {
                    Logger.AllowDebugMode(true);
                    Logger.Log("Debug mode in management is On.", Logger.LEVEL.IMPORTANT);
                }
            }
            catch (Exception ex)
            {

                Logger.Log(ex.Message, Logger.LEVEL.ERROR);
            }
        }


        /// <summary>
        /// This is the logic to reload the profile
        /// </summary>
        private void ReloadProfileEvent(object sender, EventArgs e)
        {
            // The cached profile is refreshed first; the directory service and debug mode then
            // follow ProfileConfigurationService.Current.Profile.
            _profile = ProfileConfigurationService.Current.Profile;
            EventManager.InitDirectoryService();
            UpdateDebugMode(ProfileConfigurationService.Current.Profile);
        }
        private void ShowOptionsPasswordDialogEvent(object sender, EventArgs e)
        {
            // The flag is true only while CheckProfilePassword runs.
            IsFromLoginWindow = true;
            CheckProfilePassword();
            IsFromLoginWindow = false;
        }

        private void SetMenuDropAlignment()
        {
            // Nothing changes when the system setting is already false or the field handle is
            // null.
            if (SystemParameters.MenuDropAlignment)
            {
                if (_menuDropAlignmentField != null)
                {
                    // A null target writes a static field, so the change reaches every menu in the
                    // process, not only this window's menus.
                    _menuDropAlignmentField.SetValue(null, false);
                }
            }
        }

        /// <summary>
        /// Order matters here. Column widths are set before the mapping list is saved, and window
        /// geometry and layout root are written before SaveLayout. An exception in a saving step
        /// skips the later saving steps only: the server is still told, Java still stopped and the
        /// power handler still removed. The close itself is never cancelled.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Logger.Log("Saving Settings ...");

                // The child windows are closed before any saving starts.
                if (dialPadWindow != null)
                    dialPadWindow.Close();

                if (diagnosticsWindow != null)
                    diagnosticsWindow.Close();

                speedDial.Save();


                // Widths are read from the live list control while it still exists and are stored
                // in the mapping service before that list is saved.
                var directoryColumnsWidth = directoryList.GetColumnsWidth();
                FieldMappingService.SetColumnsWidth(directoryColumnsWidth);
                FieldMappingService.SaveCurrentMappingList();
                EventManager.SaveProfileLines();

                ProfileConfigurationService.Current.SaveProfile();
                // Call history is saved here, before NumList is set to null further down.
                ApplicationConfigurationService.Current.SaveCallHistory(NumList);

                #region Write additional Informaion into layout
                LayoutService.Instance.layout.AppWindowX = this.Left;
                LayoutService.Instance.layout.AppWindowY = this.Top;
                LayoutService.Instance.layout.AppWindowHeight = this.Height;
                LayoutService.Instance.layout.AppWindowWidth = this.Width;
                LayoutService.Instance.LayoutRoot = MainDockControl;
                LayoutService.Instance.SaveLayout();
#endregion
            }
            catch (Exception ex)
            {
                Logger.Log("CloseSaveSettings: " + ex.Message, Logger.LEVEL.ERROR);
            }

            try
            {
                if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
                {
                    // The server notification runs on a pool thread and is waited for, so closing
                    // goes on only after it finishes or throws.
                    var informServerForEndOperatorTask = Task.Run(async () => await informServerForEndOperatorAsync());
                    informServerForEndOperatorTask.Wait();
                }

                Logger.Log("Stopping Java Server ...");
                // IsShutdown is set before StopJava, so anything that reads the flag while the
                // server stops sees a deliberate shutdown.
                _java.IsShutdown = true;
                StopJava();
                // Killing by PID follows StopJava as a further step on the same Java process.
                JavaLauncher.KillJavaPID();

                Logger.Log("Releasing Resources ...");

                NumList = null;
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            }
            catch (Exception ex)
            {
                Logger.Log("CloseSaveSettings: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

       
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            this.ReleaseResources();
        }

        public void ReleaseResources()
        {
            try
            {
                Logger.Log("Releasing resources and calling garbage collector ...");
                // Forces a full collection of all generations after closing; any exception is
                // logged over two lines and not rethrown.
                GC.Collect();
                Logger.Log("Garbage collector called, System Exting ...");

            }
            catch (Exception ex)
            {
                Logger.Log("Garbage Collector - Error Resource clean up on exit.");
                Logger.Log(ex.Message);
            }
        }

        void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                // Only Resume triggers work; StatusChange and Suspend are only logged.
                case PowerModes.Resume:
                    Logger.Log("System is resuming, Might need to reset device .. ");
                    ReEstablishDialog();

                    break;
                case PowerModes.StatusChange:
                    Logger.Log("Status of AC/Power/Battery has changed, Memory consumtion check", Logger.LEVEL.INFO);
                    break;
                case PowerModes.Suspend:
                    Logger.Log("System is suspending operation, Going to release resources and stop background process", Logger.LEVEL.INFO);
                    break;

            }
        }


        #region Restore Resource and Connectivity Halted Post 
        void ReEstablishDialog()
        {
            ShowBusyProgressBar("Reestablish Connection", "Post System Suspend, we are reestablishing connection with your devices");


            // BackgroundWorker raises RunWorkerCompleted through the synchronisation context
            // captured by RunWorkerAsync, so BwWorkComplete runs on the UI thread when this is
            // called from it.
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;

            bw.DoWork += new DoWorkEventHandler(
                BwDoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                BwWorkComplete);
            bw.RunWorkerAsync();
            

        }


        /// <summary>
        /// Loops with no retry limit until either the JTS URL or the AXL URL is non-empty; a pass
        /// without a JTS URL ends with a one-second pause. Result is always true.
        /// </summary>
        private void BwDoWork(object sender, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            String jtsUrl = null;
            String axlUrl = null;

            do
            {
                try
                {
                    // Both validators read the current profile on each pass, so profile changes
                    // made while waiting are picked up.
                    jtsUrl = ValidateCucmIp(ProfileConfigurationService.Current.Profile, false);
                    axlUrl = ValidateAxlUrl(ProfileConfigurationService.Current.Profile, false, true, true);
                    Logger.Log("JTS Primary URL Information: " + jtsUrl);
                }

                catch (Exception e)
                {
                }
                // Example: pass one throws, so both values stay null; the worker waits one second
                // and loops because the AXL URL is empty. Pass two returns a JTS URL, so the loop
                // breaks at once. If only the AXL URL is set, the worker still waits one second
                // and then leaves the loop.
                if (!String.IsNullOrEmpty(jtsUrl))
                    break;
                Thread.Sleep(1000);

            } while (String.IsNullOrEmpty(axlUrl));

            doWorkEventArgs.Result = true;
        }
        private void BwWorkComplete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            Logger.Log("ReestablishDialog Loop End");
            // Invoke JTAPI 
            InitializeJtapiProcessor();
            Logger.Log("ReestablishDialog JTAPI testing");

            Logger.Log("ReestablishDialog JTC Line subscriber");

            // Invoke P2P
            // The zones go back to the docks of their first start, which InicializateZones captures.
            ResetWindowSize();
            // P2P settings are set up again only after the window size and zones have been reset.
            InitializeP2PSettings();
            Logger.Log("ReestablishDialog TrayIcon initializatio");

        }

        #endregion

        private void LicenseErrorEventHandler(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));

        }

        private void LicenseExpiredEventHandler(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        private void LicenseRevokedEventHandler(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        private void SupportExpirationEventHandler(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        private void SetCurrentTheme(string color)
        {
            CurrentTheme = color;
        }

        private void SetProfileInfo()
        {

            try
            {
                string brnadImage = ApplicationConfigurationService.Current.BrandLogo;
                // UriKind.RelativeOrAbsolute accepts both a relative and an absolute BrandLogo
                // path; if loading throws, Source keeps its previous image.
                imgbrandlogo.Source = new BitmapImage(new Uri(brnadImage, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                // does not matter as it can pick from resources
            }
        }

        private void OpenShorcutKeysDialog(object sender, ShorcutKeysEventArgs e)
        {
            var shorcutKeysDialog = new ShorcutKeysDialog();
            // The dialog is owned by the window named in the event, or by this window when none is
            // given, so it stays over the window that asked for it.
            shorcutKeysDialog.Owner = e.window != null ? e.window : this;
            shorcutKeysDialog.ShowDialog();
        }

        private void ShowDebugModeWindow(object sender, DebugDialogWindowEventArg e)
        {
            // The answer is written into the event args, so the code that raised the event reads
            // e.InDebugMode after this handler returns.
            var result = CustomMessageBox.ShowOKCancel(
            LanguageService.Current.DebugModeMesage,
                LanguageService.Current.ConfigurationControlEnableDebugMode,
                LanguageService.Current.DebugModeWindowOK,
                LanguageService.Current.DebugModeWindowCancel);
            if (result == MessageBoxResult.OK)
            {
                e.InDebugMode = true;
            }
            else
            {
                // Cancel, or any other result such as closing the box, turns debug mode off.
                e.InDebugMode = false;
            }
        }
    }
}
