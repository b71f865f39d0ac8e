/*
 * Starts the desktop console in a fixed order: configuration, logging, UI culture, log packaging,
 * render and debug settings, language strings, an optional splash screen, a single-instance check,
 * Java startup, then a licence check that must succeed before AppWindow is opened through
 * StartupUri. The named mutex and the user32 calls work together so a second launch restores the
 * first instance's window and exits. Licence dialogs are shown through the dispatcher and pass
 * their results back in event-argument objects. Unhandled dispatcher exceptions are reported to
 * the user, who can either continue or package the logs and shut down.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Java;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.TORTEDOR.Services.Log;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.Logging;
using Logger = Sytanex.Logging.Logger;

namespace Sytanex.TORTEDOR.Desktop
{
    public partial class App : Application
    {
        /// <summary>
        /// Startup steps queued by OnStartup; both branches there add CheckLicense exactly once
        /// before it is invoked.
        /// </summary>
        private delegate void InvokeStartup();

        /// <summary>
        /// ShowWindow command that restores a minimized window to its normal size and position.
        /// </summary>
        private const int SwRestore = 9;

        /// <summary>
        /// Stays null until OnStartup adds CheckLicense, so invoking it any earlier would throw
        /// NullReferenceException.
        /// </summary>
        private InvokeStartup _invokeStartup;

        /// <summary>
        /// Kept in a static field so the handle to the named mutex stays open, and the name stays
        /// registered, for the life of the process.
        /// </summary>
        private static Mutex _mutex;

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns nonzero when the window is minimized.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int IsIconic(IntPtr hWnd);

        public App()
        {
        }

        /// <summary>
        /// Each later step relies on an earlier one: LanguageService needs the culture, the dialogs
        /// need LanguageService, and Java must not start in a duplicate instance.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Both branches do the same initialisation and queue CheckLicense once; they differ
            // only in when CheckLicense is added.
            if (File.Exists(ProfileConfigurationService.Current.mPath))
            {
                ApplicationConfigurationService.Init(ConfigurationManager.AppSettings);
                Logger.Init(Desktop.Properties.Resources.LogConfigFilename, ApplicationConfigurationService.Current.LogFileName, true);
                // A profile with no culture falls back to en-US, so a missing setting never stops
                // startup.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(ProfileConfigurationService.Current.GetProfile().Culture ?? "en-US");

                _invokeStartup += CheckLicense;
            }
            else
            {
                _invokeStartup += CheckLicense;
                ApplicationConfigurationService.Init(ConfigurationManager.AppSettings);
                Logger.Init(Desktop.Properties.Resources.LogConfigFilename, ApplicationConfigurationService.Current.LogFileName, true);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(ProfileConfigurationService.Current.GetProfile().Culture ?? "en-US");
            }

            // Prepares the directory that CreateLogPackage uses later in the unhandled-exception
            // handler.
            LogFilePackageService.Current.Init(ApplicationConfigurationService.Current.LocalDataDirectory);

            // A failure here is only logged, and startup carries on with whatever settings were
            // applied.
            try
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                UpdateLogDebugMode(ProfileConfigurationService.Current.Profile);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, Logger.LEVEL.Error);
            }

            // Must follow the culture assignment above, because the strings are resolved for the
            // thread's current UI culture.
            LanguageService.Init(new ResourceManager(typeof(Desktop.Properties.Resources)),
                                 Thread.CurrentThread.CurrentUICulture);

            // Attached before any dialog or window is shown, so exceptions raised by the licence
            // forms are also caught here.
            DispatcherUnhandledException += AppDispatcherUnhandledException;
            
            SplashScreen splash = null;
            // The splash screen is optional and depends only on the Splash.Image app setting; if
            // it fails to load, the error is logged and startup continues.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Splash.Image"]))
            {
                try
                {
                    splash = new SplashScreen(ConfigurationManager.AppSettings["Splash.Image"]);
                    splash.Show(false);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.Message, Logger.LEVEL.Error);
                }
            }

            // The duplicate-instance check runs before Java startup, which would end the running
            // console's JTAPI helper.
            if (isAlreadyRunning())
            {
                BringApplicationToFront();
                // Shutdown would still let WPF load StartupUri and close that window, whose Closing
                // saves over the running console's files and stops its JTAPI helper.
                Environment.Exit(0);
            }

            JavaLauncher.InitialJavaStartup();

            Logger.Log(@"TORTEDOR Desktop started", Logger.LEVEL.Info);
            
            // Either returns with a valid licence or ends the process through Environment.Exit.
            // Closing a licence dialog must not end the application before AppWindow opens.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _invokeStartup();

            // Runs only once a licence has been accepted, because a rejected licence ends the
            // process inside CheckLicense.
            if (LicenseService.Current.ShowExpirationWarning())
            {
                ShowExpirationWarning();
            }

            if (splash != null)
            {
                // Fades the splash out over 300 ms instead of removing it at once.
                splash.Close(TimeSpan.FromMilliseconds(300));
            }

            try
            {
                // Restores normal behaviour, so closing AppWindow once it is the main window ends
                // the application.
                ShutdownMode = ShutdownMode.OnMainWindowClose;
            }
            catch (Exception ex)
            {
                Logger.Log("An unexpected error has occured while traying to update Shutdown mode", Logger.LEVEL.Error, ex);
            }

            StartupUri = new Uri("AppWindow.xaml", UriKind.Relative);
            base.OnStartup(e);
        }

        /// <summary>
        /// The lock on this pairs each toggle with its log message; the disabled message is written
        /// at Error level rather than Debug.
        /// </summary>
        private void UpdateLogDebugMode(Profile pProfile)
        {
            if (pProfile.IsDebugMode)
            {
                lock (this)
                {
                    Logger.AllowDebugMode(true);
                    Logger.Log("Log debug mode enabled.", Logger.LEVEL.Debug);
                }
            }
            else
            {
                lock (this)
                {
                    Logger.AllowDebugMode(false);
                    Logger.Log("Log debug mode disabled.", Logger.LEVEL.Error);
                }
            }
        }
        
        private static void ShowExpirationWarning()
        {
            // The format string receives the remaining evaluation days as its first argument and
            // the contact mail address as its second.
            CustomMessageBox.Show(string.Format(LanguageService.Current.AppLicenseTrialExpired, LicenseService.Current.RemainingEvaluationDays, ApplicationConfigurationService.Current.ContactUsMail), LanguageService.Current.AppLicenseTrialExpiredTitle, MessageBoxButton.OK);
        }

        private void ToggleMainWindowState(bool pEnable)
        {
            // Needs MainWindow to be set; it only switches user input on or off and does not hide
            // the window.
            MainWindow.IsEnabled = pEnable;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the dialog's nullable result is already in
        /// pEventArg when the caller reads it.
        /// </summary>
        private void ShowLicenseForm(LicenseCheckResultEventArg pEventArg)
        {
            var ret = LicenseService.Current.GetLicenseInfoNotChecked();
            Logger.Log("Current license object returned | " + ret, Logger.LEVEL.Error);

            pEventArg.DialogResult =
                new LicenseForm { IsDisplayMessage = false }.ShowDialog();
        }
		
		/// <summary>
		/// Works like ShowLicenseForm, except that the close button on this form ends the process
		/// at once.
		/// </summary>
		private void ShowTrialActivationForm(LicenseCheckResultEventArg pEventArg)
        {
            var ret = LicenseService.Current.GetLicenseInfoNotChecked();
            Logger.Log("Current license object returned | " + ret, Logger.LEVEL.Error);

            var lTrialActivationForm = new TrialActivationForm { IsDisplayMessage = false };
            pEventArg.DialogResult = lTrialActivationForm.ShowDialog();
            if (lTrialActivationForm.IsClosedClicked)
                Environment.Exit(0);
        }

		/// <summary>
		/// Paths: a licence file that validates returns; with no file and no internet connection,
		/// the licence form is offered first; with no file, the trial form is offered next; then
		/// the licence form is offered again; otherwise an error is shown and the process exits.
		/// Every pass ends in return or Environment.Exit, so the loop condition is tested once.
		/// </summary>
		private void CheckLicense()
        {
            while (!LicenseService.Current.LicenseCheck())
            {
                if (File.Exists(LicenseService.LicenseFilename))
                {
                    if (LicenseService.Current.ValidateLocalLicense())
                    {
                        // all is valid, no more process
                        return;
                    }
                }
                else
                {
                    // trial activation process
                    // check if there is internet conncetion
                    if (!LicenseService.Current.CheckForInternetConnection())
                    {
                        var lLicenseCheckResultEventArg = new LicenseCheckResultEventArg();
                        Current.Dispatcher.Invoke(new Action<LicenseCheckResultEventArg>(ShowLicenseForm), lLicenseCheckResultEventArg);

                        // Only an explicit true counts as acceptance; false or null moves on to
                        // the next form.
                        if (lLicenseCheckResultEventArg.DialogResult.HasValue && lLicenseCheckResultEventArg.DialogResult.Value) return;
                    }

                    var lTrialCheckResultEventArg = new LicenseCheckResultEventArg();
                    Current.Dispatcher.Invoke(new Action<LicenseCheckResultEventArg>(ShowTrialActivationForm), lTrialCheckResultEventArg);

                    if (lTrialCheckResultEventArg.DialogResult.HasValue && lTrialCheckResultEventArg.DialogResult.Value) return;
                }

                var lLicenseCheckResultEventArg2 = new LicenseCheckResultEventArg();
                Current.Dispatcher.Invoke(new Action<LicenseCheckResultEventArg>(ShowLicenseForm), lLicenseCheckResultEventArg2);

                if (lLicenseCheckResultEventArg2.DialogResult.HasValue && lLicenseCheckResultEventArg2.DialogResult.Value) return;

                // no dialog, display error
                var lMessage = LanguageService.Current.AppLicenseNoValidate;
                CustomMessageBox.Show(lMessage, LanguageService.Current.AppLicenseNoValidateTitle,
                    MessageBoxButton.OK, MessageBoxImage.Information);

                // exit software
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Setting e.Handled at the end keeps WPF from ending the process, so choosing Yes leaves
        /// the application running after the error.
        /// </summary>
        private void AppDispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Log(@"A fatal error has occured : " + e.Exception, Logger.LEVEL.Error);

            var lMessage = LanguageService.Current.AppUnexpectedExceptionHeader;

            // Appends exactly one detail text to the header: one for access denial, one for a port
            // already in use, and a generic text for everything else.
            if (e.Exception is UnauthorizedAccessException)
                lMessage += LanguageService.Current.AppUnexpectedExceptionUnathorizedAccess;
            else if (e.Exception != null && e.Exception is System.Net.Sockets.SocketException)
            {
                if (((System.Net.Sockets.SocketException)e.Exception).SocketErrorCode == System.Net.Sockets.SocketError.AddressAlreadyInUse)
                    lMessage += LanguageService.Current.AppUnexpectedExceptionSocketErrorAddressAlreadyInUse;
                else
                    lMessage += LanguageService.Current.AppUnexpectedExceptionAnother;
            }
            else
                lMessage += LanguageService.Current.AppUnexpectedExceptionAnother;

            var lMessageBoxResult = CustomMessageBox.Show(lMessage, LanguageService.Current.AppUnexpectedExceptionTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Stop);

            switch (lMessageBoxResult)
            {
                case MessageBoxResult.No:
                    // AppWindow frees its own resources before logs are packaged and Java is
                    // stopped.
                    if (MainWindow is AppWindow)
                    {
                        var lAppWindow = (AppWindow)MainWindow;
                        lAppWindow.ReleaseResources();
                    }

                    var lMail = string.Empty;
                    // Returns the zip path and fills lMail with the text to show; an empty path
                    // with non-empty text means packaging failed.
                    var lZipPath = LogFilePackageService.Current.CreateLogPackage(ref lMail);
                    if (!string.IsNullOrEmpty(lZipPath))
                    {
                        var lResult = CustomMessageBox.Show(lMail, LanguageService.Current.LogFilePackageServiceMessageTitleLogSaved, MessageBoxButton.OKCancel);
                        if (lResult == MessageBoxResult.OK)
                        {
                            LogFilePackageService.SendLogsEmail(lZipPath);
                        }
                    }
                    else if (!string.IsNullOrEmpty(lMail))
                    {
                        CustomMessageBox.Show(string.Format(LanguageService.Current.LogFilePackageServiceMessagePackageFailed, ApplicationConfigurationService.Current.LocalDataDirectory, lMail));
                    }

                    Logger.Log(@"TORTEDOR Desktop version " + Extensions.Extensions.GetApplicationVersion() + @" stopped", Logger.LEVEL.Debug);
                    // Java is first asked to stop, and its process is then killed by PID.
                    JavaLauncher.StopJava();
                    Logger.Log(@"WebServer killed !", Logger.LEVEL.Debug);
                    JavaLauncher.KillJavaPID();
                    Shutdown();
                    break;
                case MessageBoxResult.Yes:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// The first instance creates the mutex and gets lIsNotUsed true; it then releases
        /// ownership but keeps the handle, so later launches get false and are reported as
        /// duplicates.
        /// </summary>
        private static bool isAlreadyRunning()
        {
            // Get the running instance.
            bool lIsNotUsed;
            _mutex = new Mutex(true, "TORTEDOR_Desktop", out lIsNotUsed);
            if (lIsNotUsed)
            {
                //Release Mutex so it cab be use by the running instance
                _mutex.ReleaseMutex();
            }
            return !lIsNotUsed;
        }

        private static void BringApplicationToFront()
        {
            string pName = Process.GetCurrentProcess().ProcessName;
            // Strips the Visual Studio hosting suffix so a debug run matches the normal process
            // name.
            pName = pName.Replace(".vshost", "");

            Process[] lApp = Process.GetProcessesByName(pName);

            if (lApp.Length > 0)
            {
                foreach (var p in lApp)
                {
                    // Skips this process and any instance with no main window handle yet; each
                    // other match is restored if minimized and then brought to the foreground.
                    if (p.Id != Process.GetCurrentProcess().Id)
                    {
                        //Get the main window of that instance.
                        // Make sure the window is not minimized or maximized
                        IntPtr hWnd = p.MainWindowHandle;
                        if (hWnd == IntPtr.Zero)
                            continue;
                        if (IsIconic(hWnd) != 0)
                            ShowWindow(hWnd, SwRestore);

                        //Set the application to foreground
                        SetForegroundWindow(hWnd);
                    }
                }
                
            }
        }
    }
}
