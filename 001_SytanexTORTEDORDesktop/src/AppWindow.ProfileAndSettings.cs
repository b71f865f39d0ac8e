/*
 * Sets up the main window's dock zones and runs the settings flow, from the optional config
 * password prompt through the Options dialog to applying, saving and acting on the edited profile.
 * CheckProfilePassword gates GoToSettingsWindow, which reopens Options until VerifyValidPasswords
 * accepts the edited copy. The edits are then saved and, depending on the change flags, the
 * console restarts, the profile reloads, or Logout tears the session down and restarts the
 * services. The methods share the live profile in ProfileConfigurationService.Current, the dock
 * fields that InicializateZones fills and ResetWindowSize reads, and session flags such as
 * isConsoleStarted and IsFromLoginWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using C1.WPF;
using C1.WPF.Docking;
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Desktop.LightMVVM.Automation;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.Desktop.Controls.Options;
using Sytanex.TORTEDOR.EventManagers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.CallHistory;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.SpeedDial;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Monitoring;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    ///     Classe que gerencia toda a parte visual e as chamadas a funcões para obter dados para a MainWindow
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the main dock control from scratch. It registers each tab with the zone it
        /// belongs to, empties MainDockControl, then sizes each zone and records its Dock and
        /// DockMode in fields for ResetWindowSize. Finally it rebuilds the options zone by hand and
        /// places the other three zones through SetDockPosition.
        /// </summary>
        private void InicializateZones()
        {
            // The directory and speed dial tabs share the options zone, and the call history and
            // queue tabs share the status zone with the status tab.
            RegisterDockableTab(ZoneSpeedDialTab, ZoneLeftOperatorOptionsTabs);
            RegisterDockableTab(ZoneRightDirectoryTab, ZoneLeftOperatorOptionsTabs);
            RegisterDockableTab(ZoneLeftOperatorMonitorTab, ZoneLeftOperatorMonitorTabs);
            RegisterDockableTab(ZoneLeftOperatorStatusTab, ZoneLeftOperatorStatusTabs);
            RegisterDockableTab(ZoneRightOperatorMainWorkSpaceTab, ZoneRightOperatorTabs);
            RegisterDockableTab(ZoneLeftOperatorCallHistoryTab, ZoneLeftOperatorStatusTabs);
            RegisterDockableTab(ZoneLeftOperatorQueueTab, ZoneLeftOperatorStatusTabs);
            // Zones are registered only after their tabs, so every tab's zone is already known
            // when the zone itself is registered.
            RegisterDockZone(ZoneLeftOperatorOptionsTabs);
            RegisterDockZone(ZoneLeftOperatorMonitorTabs);
            RegisterDockZone(ZoneLeftOperatorStatusTabs);
            RegisterDockZone(ZoneRightOperatorTabs);

            // Removing tabs to start CFG changes to Dockable Tabs
            for (int index = MainDockControl.Items.Count - 1; index > -1; index--)
            {
                // Items that are not a Control are still removed below; they are just not logged.
                var control = MainDockControl.Items[index] as Control;
                if (control != null)
                {
                    Logger.Log("[MainWindow->InicializateZones]Removing dock item. Type: " + control.GetType().Name + " Name: " + control.Name,
                        Logger.LEVEL.DEBUG);
                }
                // The loop walks from the last index down to 0, so each RemoveAt leaves the
                // indices still to be visited unchanged. For 3 items it removes index 2, then 1,
                // then 0.
                MainDockControl.Items.RemoveAt(index);
            }

            // The options zone is 600 wide, against 200 for the other three zones; all four are
            // 300 high.
            ZoneLeftOperatorOptionsTabs.DockWidth = 600;
            ZoneLeftOperatorOptionsTabs.DockHeight = 300;
            // The zone's Dock and DockMode are captured before being overwritten, so
            // ResetWindowSize can put back the values the zone had at this point.
            _leftOperatorOptionsTabsDock = ZoneLeftOperatorOptionsTabs.Dock;
            _leftOperatorOptionsTabsMode = ZoneLeftOperatorOptionsTabs.DockMode;
            // Unlike the other zones, this one is not placed by SetDockPosition: it is forced to
            // bottom and docked.
            ZoneLeftOperatorOptionsTabs.Dock = C1.WPF.Dock.Bottom;
            ZoneLeftOperatorOptionsTabs.DockMode = DockMode.Docked;
            // The zone keeps only the directory tab and the speed dial tab, in that order, before
            // it is put back into the emptied dock control.
            ZoneLeftOperatorOptionsTabs.Items.Clear();
            ZoneLeftOperatorOptionsTabs.Items.Add(ZoneRightDirectoryTab);
            ZoneLeftOperatorOptionsTabs.Items.Add(ZoneSpeedDialTab);
            MainDockControl.Items.Add(ZoneLeftOperatorOptionsTabs);

            ZoneLeftOperatorMonitorTabs.DockWidth = 200;
            ZoneLeftOperatorMonitorTabs.DockHeight = 300;
            _leftOperatorMonitorDock = ZoneLeftOperatorMonitorTabs.Dock;
            _leftOperatorMonitorMode = ZoneLeftOperatorMonitorTabs.DockMode;
            // Each of the remaining zones captures its position first and is then handed to
            // SetDockPosition, so the saved values are the ones it had before SetDockPosition ran.
            SetDockPosition(ZoneLeftOperatorMonitorTabs);

            ZoneLeftOperatorStatusTabs.DockWidth = 200;
            ZoneLeftOperatorStatusTabs.DockHeight = 300;
            _leftOperatorDock = ZoneLeftOperatorStatusTabs.Dock;
            _leftOperatorMode = ZoneLeftOperatorStatusTabs.DockMode;
            SetDockPosition(ZoneLeftOperatorStatusTabs);

            ZoneRightOperatorTabs.DockWidth = 200;
            ZoneRightOperatorTabs.DockHeight = 300;
            _rightOptionsDock = ZoneRightOperatorTabs.Dock;
            _rightOptionsMode = ZoneRightOperatorTabs.DockMode;
            SetDockPosition(ZoneRightOperatorTabs);
        }

        /// <summary>
        /// Restores the dock positions and modes that InicializateZones captured, so it only gives
        /// meaningful values after InicializateZones has run.
        /// </summary>
        private void ResetWindowSize()
        {
            // A stored width of -1 leaves the window width as it is; any other value is applied.
            if (_winSizeWidth != -1) this.Width = _winSizeWidth;
            ZoneLeftOperatorOptionsTabs.Dock = _leftOperatorOptionsTabsDock;
            ZoneLeftOperatorOptionsTabs.DockMode = _leftOperatorOptionsTabsMode;
            ZoneLeftOperatorMonitorTabs.Dock = _leftOperatorMonitorDock;
            ZoneLeftOperatorMonitorTabs.DockMode = _leftOperatorMonitorMode;
            ZoneLeftOperatorStatusTabs.Dock = _leftOperatorDock;
            ZoneLeftOperatorStatusTabs.DockMode = _leftOperatorMode;
            ZoneRightOperatorTabs.Dock = _rightOptionsDock;
            ZoneRightOperatorTabs.DockMode = _rightOptionsMode;
        }

        private void ClearCallHistory()
        {
            CallHistory.Text = String.Empty;
        }

        //Nome confuso, variavel: do_login. Deve significar "Deverá ser feito login?".
        private void CheckProfilePassword()
        {
            // With an empty or null config password the prompt is skipped and the settings window
            // opens at once.
            if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.ConfigPassword))
            {
                bool do_login;

                do
                {
                    var passwordWindow = new PasswordEntry();
                    passwordWindow.Owner = this;
                    passwordWindow.ShowDialog();
                    bool? dialogResult = passwordWindow.DialogResult;

                    // Only an explicit false result leaves without opening settings. A null result
                    // is not treated as cancel, so the typed password is still checked.
                    if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue) return;

                    // A reset runs before the check below, so the typed password is compared with
                    // the stored password as it stands after any reset.
                    if (passwordWindow.ResetPassword)
                    {
                        ResetConfigPassword();
                    }

                    // The loop shows a fresh prompt until the typed password matches. After a
                    // reset to "abc", a prompt on which the user typed anything else shows again.
                    do_login = VerifyProfilePassword(passwordWindow.Password);
                } while (!do_login);
            }

            // Reached only when no password is set or the typed one matched.
            GoToSettingsWindow();
        }

        /// <summary>
        /// Logs the switch first, then applies it. The enable message is logged at DEBUG and the
        /// disable message at ERROR.
        /// </summary>
        private void ChangeDebugMode(bool isDebugMode)
        {
            if (isDebugMode)
            {
                Logger.Log(
                    "[Taskbar Menu->Debug]Application was set to fully log all data. File will be PHYSICAL_FILENAME_LESS_EXTENSION 'PHYSICAL_FILENAME_EXTENSION'",
                    Logger.LEVEL.DEBUG);
            }
            else
            {
                Logger.Log(
                    "[Taskbar Menu->Debug]Application was set to to shutdown full log. File will be PHYSICAL_FILENAME_LESS_EXTENSION 'PHYSICAL_FILENAME_EXTENSION'",
                    Logger.LEVEL.ERROR);
            }
            // The lock is taken on the window instance only around the logger switch.
            lock (this)
            {
                Logger.AllowDebugMode(isDebugMode);
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. A null enteredPassword never matches a non-empty
        /// stored password.
        /// </summary>
        private static bool VerifyProfilePassword(string enteredPassword)
        {
            return string.CompareOrdinal(ProfileConfigurationService.Current.Profile.ConfigPassword, enteredPassword) == 0;
        }

        /// <summary>
        /// Returns true only when a non-empty new config password was stored and saved. A cancelled
        /// dialog, invalid credentials or an empty new password all return false with no change and
        /// no message.
        /// </summary>
        private bool ResetConfigPassword()
        {
            var window = new ResetPasswordEntry();
            window.Owner = this;
            window.ShowDialog();
            bool? dialogResult = window.DialogResult;

            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                if (window.ValidCredentials)
                {
                    if (!string.IsNullOrEmpty(window.NewConfigPassword))
                    {
                        var appUser = ProfileConfigurationService.Current.Profile.CUCMAppUser;
                        var resetUser = window.CucmUsername;

                        var appPass = ProfileConfigurationService.Current.Profile.CUCMAppPassword;
                        var resetPass = window.CucmPassword;

                        // When the typed CUCM user and password equal the stored ones, the new
                        // config password is accepted without contacting anything. Both checks use
                        // string.CompareTo, which is culture-sensitive, unlike the ordinal check
                        // in VerifyProfilePassword.
                        if (appPass.CompareTo(resetPass) == 0
                            && appUser.CompareTo(resetUser) == 0)
                        {
                            // Can reset
                            ProfileConfigurationService.Current.Profile.ConfigPassword = window.NewConfigPassword;
                            ProfileConfigurationService.Current.SaveProfile();
                            return true;
                        }

                        // attempt to change password
                        var newProfile = ProfileConfigurationService.Current.Profile.Copy();
                        // The typed credentials go into a copy, so the live profile keeps its CUCM
                        // user and password whether or not validation passes.
                        newProfile.CUCMAppPassword = window.CucmPassword;
                        newProfile.CUCMAppPasswordConfirm = window.CucmPassword;
                        newProfile.CUCMAppUser = window.CucmUsername;
                        newProfile.ConfigPassword = window.NewConfigPassword;

                        // This overload passes alert_for_error as true, so validation may show its
                        // own alerts before the error box below. The copy only proves the
                        // credentials; as above, only the new config password is applied and saved.
                        if (VerifyValidPasswords(newProfile))
                        {
                            // can reset
                            ProfileConfigurationService.Current.Profile.ConfigPassword = newProfile.ConfigPassword;
                            ProfileConfigurationService.Current.SaveProfile();
                            return true;
                        }
                        // Reached when the typed credentials differ from the stored ones and the
                        // copy fails validation.
                        CustomMessageBox.ShowOK(LanguageService.Current.MainWindowMessageTitleContentError);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Snapshots the live profile's auto focus, hunt log disable and speed dial multi partition
        /// flags before the dialog, so each change can be found by comparing with the dialog's
        /// result. It then applies the accepted settings and chooses between restarting the
        /// console, reloading the profile, logging out, or just saving.
        /// </summary>
        private void GoToSettingsWindow()
        {
            // Options edits this copy, so the live profile keeps its values until the save steps
            // below.
            var auxProfile = ProfileConfigurationService.Current.Profile.Copy();
            bool currentFocusStatus = ProfileConfigurationService.Current.Profile.IsAutoFocus;
            bool currentIsDisableHLOG = ProfileConfigurationService.Current.Profile.IsDisableHLOG;
            bool currentIsSpeedDialMultiPartition = ProfileConfigurationService.Current.Profile.IsSpeedDialMultiPartition;
            // The hunt log timer is stopped while Options is open; both the cancel path and the
            // accept path start it again.
            EventManager.StopHuntLogTimer();
            bool profileNOTValid, newFocusStatus, debugStatus, bHlogDisabledValue, speedDialMultiPartition;
            bool focusChanged = false;
            bool speedDialMPchanged = false;
            bool userConfigChanged = false;
            bool directoryRulesChanged = false;
            bool consoleNeedsRestart = false;
            bool realTimeServiceChanged = false;
            string newLanguage = string.Empty;
            Dictionary<string, int> userSettings = new Dictionary<string, int>();
            bool serverOptionChanged = false;

            do
            {
                // Each pass hands Options the profile from the previous pass, so a rejected edit
                // reappears for correction instead of being lost.
                var options = new Options(auxProfile) { Owner = this };
                options.ShowDialog();
                var dialogResult = options.DialogResult;

                // Here a null DialogResult counts as cancel, unlike the password prompt. The hunt
                // log timer runs again once the dialog is cancelled, or accepted (below the loop).
                if (dialogResult.GetValueOrDefault() == false)
                {
                    EventManager.StartHuntLogTimer();

                    return;
                }
                // Console restart and server option change are read on every pass, so their values
                // come from the last shown dialog.
                consoleNeedsRestart = options.ConsoleNeedsRestart;

                serverOptionChanged = options.IsServerOptionChanged;

                auxProfile = options.NewProfile;
                // VerifyValidPasswords may show its own alerts, and an invalid profile makes the
                // loop show Options again.
                profileNOTValid = !VerifyValidPasswords(auxProfile);
                newFocusStatus = options.GetFocusStatus;
                focusChanged = (currentFocusStatus != newFocusStatus);
                debugStatus = options.GetDebugModeStatus;
                bHlogDisabledValue = options.GetIsDisableHLOGStatus;
                speedDialMPchanged = (currentIsSpeedDialMultiPartition != options.GetSpeedDialMultiPartitionStatus);
                speedDialMultiPartition = options.GetSpeedDialMultiPartitionStatus;


                // These values are taken only from a pass whose profile validated. Since the loop
                // ends only on such a pass, they always belong to the accepted dialog.
                if (!profileNOTValid)
                {
                    userConfigChanged = options.IsUserConfigChanged;
                    newLanguage = options.NewLanguage;
                    userSettings = options.UserSettingsDictionary;
                    directoryRulesChanged = options.IsDirectoryRulesChanged;
                    realTimeServiceChanged = options.IsRealTimeServiceChanged;
                }
            } while (profileNOTValid);

            // The options dialog is closed, accepted: the hunt log timer runs again.
            EventManager.StartHuntLogTimer();

            // Always reset the park partition change list
            auxProfile.ResetParkPartitionChanges();

            // Must restart service If options changed or an application about the realtime changed 
            bool forceRestartServices = IsCucmIpChanged(auxProfile)
                    || IsDirectorySettingChanged(auxProfile)
                    || userConfigChanged
                    || auxProfile.IsParkPartitionChanged
                    || directoryRulesChanged
                    || speedDialMPchanged
                    || serverOptionChanged;
            // A change of monitored device also forces a service restart. The compare is ordinal,
            // so a device name that differs only in letter case counts as a change.
            if (!forceRestartServices)
                forceRestartServices = (String.CompareOrdinal(ProfileConfigurationService.Current.Profile.MonitoredDevice, auxProfile.MonitoredDevice) != 0);

            // A non-empty language from the dialog sets the culture on the edited copy, which is
            // saved in one of the full saves below, and the user is told of the change.
            if (!string.IsNullOrEmpty(newLanguage))
            {
                auxProfile.Culture = newLanguage;

                EventManager.ShowCustomErrorMessage(
                      LanguageService.Current.MainWindowMessageLanguageChanged
                    , LanguageService.Current.MainWindowMessageTitleLanguageChanged
                    );
            }

            // Because this options need a console restart that it self 
            // is made, the save is make here
            if (speedDialMPchanged)
            {
                // The flag is written to both the copy and the live profile, and the live profile
                // is saved at once, so it is stored even when a branch below returns before the
                // full save.
                auxProfile.IsSpeedDialMultiPartition = speedDialMultiPartition;
                ProfileConfigurationService.Current.Profile.IsSpeedDialMultiPartition = speedDialMultiPartition;
                ProfileConfigurationService.Current.SaveProfile();
            }

            // Debug mode is applied and saved every time, changed or not.
            ChangeDebugMode(debugStatus);
            auxProfile.IsDebugMode = debugStatus;
            ProfileConfigurationService.Current.Profile.IsDebugMode = debugStatus;
            ProfileConfigurationService.Current.SaveProfile();

            // As with speed dial, auto focus and the hunt log flag are saved on the live profile
            // right away when they change.
            if (focusChanged)
            {
                auxProfile.IsAutoFocus = newFocusStatus;
                ProfileConfigurationService.Current.Profile.IsAutoFocus = newFocusStatus;
                ProfileConfigurationService.Current.SaveProfile();
            }

            // Compared with the snapshot taken before the dialog. If the hunt log was enabled and
            // the user disabled it, the flag is saved and the button visibility is updated.
            if (bHlogDisabledValue != currentIsDisableHLOG)
            {
                // Update new Status
                auxProfile.IsDisableHLOG = bHlogDisabledValue;
                ProfileConfigurationService.Current.Profile.IsDisableHLOG = bHlogDisabledValue;
                ProfileConfigurationService.Current.SaveProfile();

                // Set Button Visibility by Value 
                EventManager.SetHLOGButtonVisibility(bHlogDisabledValue); 
            }
            // From here the settings are already accepted, and the remaining branches decide how
            // the change takes effect.
            Logger.Log("[Taskbar Menu->Settings]Options opened by user and saved", Logger.LEVEL.INFO);

            //
            // Testing changes to see if Application needed to restart
            // Login window needed to restart ? user choice : do reload the services
            //
            if (IsFromLoginWindow)
            {
                // Each restart and reload branch below saves the user settings dictionary and the
                // full edited profile before acting, because it returns and never reaches the
                // final save.
                if (consoleNeedsRestart) // Has Changed Server Option  
                {
                    // Save user parameters and Profile
                    UserConfigParametersService.Current.SaveDictionary(userSettings);
                    ProfileConfigurationService.Current.SaveProfile(auxProfile);

                    // open up login window
                    EventManager.RestartConsole();

                    return;
                }
            }

            // The console started and the server option changed, so the console restarts without
            // asking.
            if (isConsoleStarted)
            {
                if (consoleNeedsRestart) // Has Changed Server Option  
                {
                    // Save user parameters and Profile
                    UserConfigParametersService.Current.SaveDictionary(userSettings);
                    ProfileConfigurationService.Current.SaveProfile(auxProfile);

                    // must restart console (log off)
                    EventManager.RestartConsole();

                    return;
                }
            }

            // When only service-level settings changed, the user gets a message box with a single
            // OK button. Any result other than OK falls through to the Exchange step and the final
            // save.
            if (isConsoleStarted && forceRestartServices)
            {
                // mostrar a caixa de restart
                var msgResult = CustomMessageBox.Show("MESSAGE", "TITLE", MessageBoxButton.OK);

                // The OK path saves the user settings and the profile and then restarts the
                // console.
                if (msgResult == MessageBoxResult.OK)
                {
                    // Save user parameters and Profile
                    UserConfigParametersService.Current.SaveDictionary(userSettings);
                    ProfileConfigurationService.Current.SaveProfile(auxProfile);

                    // open up login window
                    EventManager.RestartConsole();
                    return;
                }
            }
            else if (IsFromLoginWindow && consoleNeedsRestart == false)
            {
                // restart the services, close the window and save only the user settings
                // Save user parameters and Profile
                UserConfigParametersService.Current.SaveDictionary(userSettings);
                // Coming from the login window without a console restart, the profile is saved and
                // reloaded, so the Exchange step and the logout check are skipped.
                ProfileConfigurationService.Current.SaveProfile(auxProfile);

                // close the window and restart services
                EventManager.ReloadProfile();
                
                return;
            }
           
            // Do control the  Exchange Service
            try
            {
                // A failed connection attempt hides the Exchange status column and stops the
                // timer, while a successful one initialises the service and shows it. Any
                // exception is only logged, so the saves below still run.
                if (StatusService.TryToConnect(auxProfile.Exchange))
                {
                    StatusService.InitExchangeService(auxProfile.Exchange);

                    // The column is found by name with a case-insensitive match. If the layout has
                    // no such column, the grids are still refreshed.
                    GridViewColumnInfo exchangeColumnDir = LayoutService.Instance.layout.DirectoryGridViewColumnsInfo.FirstOrDefault(
                        c => string.Compare(c.Name, "EXCHANGE STATUS", StringComparison.OrdinalIgnoreCase) == 0);

                    if (exchangeColumnDir != null)
                    {
                        exchangeColumnDir.IsVisible = true;
                    }

                    GridViewColumnInfo exchangeColumnSpDi = LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo.FirstOrDefault(
                        c => string.Compare(c.Name, "EXCHANGE STATUS", StringComparison.OrdinalIgnoreCase) == 0);

                    if (exchangeColumnSpDi != null)
                    {
                        exchangeColumnSpDi.IsVisible = true;
                    }

                    // The grids are refreshed after the column visibility change so it shows at
                    // once. The status query and timer start run only on the connected path.
                    EventManager.UpdateSpeedDialGrid();
                    EventManager.UpdateDirectoryGrid();
                    EventManager.GetExchangeStatus();
                    ExchangeService.StartTimer();
                }
                else
                {
                    // The same column lookup as above, here hiding the Exchange column in both
                    // grids.
                    GridViewColumnInfo exchangeColumnDir = LayoutService.Instance.layout.DirectoryGridViewColumnsInfo.FirstOrDefault(
                        c => string.Compare(c.Name, "EXCHANGE STATUS", StringComparison.OrdinalIgnoreCase) == 0);

                    if (exchangeColumnDir != null)
                    {
                        exchangeColumnDir.IsVisible = false;
                    }
                    GridViewColumnInfo exchangeColumnSpDi = LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo.FirstOrDefault(
                        c => string.Compare(c.Name, "EXCHANGE STATUS", StringComparison.OrdinalIgnoreCase) == 0);

                    if (exchangeColumnSpDi != null)
                    {
                        exchangeColumnSpDi.IsVisible = false;
                    }
                    EventManager.UpdateSpeedDialGrid();
                    EventManager.UpdateDirectoryGrid();
                    // Only the timer is stopped here; no status query is made.
                    ExchangeService.StopTimer();
                }
            }
            catch (Exception exp) { Logger.Log("[MainWindow->goToSettings]Error on test Exchange Connection. Msg: " + exp.Message
                                                , Logger.LEVEL.ERROR); }
            

            // save all to layout    
            UserConfigParametersService.Current.SaveDictionary(userSettings);
            // The full save of the settings dictionary and the edited profile, reached by every
            // path that did not return earlier.
            ProfileConfigurationService.Current.SaveProfile(auxProfile);
           
            // A removed monitored device also triggers a logout, even when no setting changed.
            if (forceRestartServices || this.hasMonitoredDeviceBeenRemoved || userConfigChanged)
            {
                // services need a restart
                // load configuration
                if(!IsFromLoginWindow)
                {
                    // Logout restarts the services, so the call counter reset below is skipped on
                    // this path.
                    Logout();
                    // The removed-device flag is cleared only after a logout, so it keeps its
                    // value until one happens.
                    this.hasMonitoredDeviceBeenRemoved = false; // clear flag  
                    return;
                }
            }

            // A real time service change without a logout clears the counters and then resets the
            // operator call queues.
            if (realTimeServiceChanged)
            {
                EventManager.RaiseClearCounters();
                // Reset Operator Call Queues
                EventManager.InitCallQueueStatus(); 
            }
        }

        

        /// <summary>
        /// Tears the session down and brings it back up from configuration. The session flags are
        /// cleared first, then configuration and context are reloaded, line monitoring is stopped,
        /// session data is cleared, and the services are restarted last.
        /// </summary>
        private void Logout()
        {
            // Clearing these flags marks the console as not started and no device or line as ready
            // until the restart sets them again.
            ShowTimerLine = false;
            isPhoneLogged = false;
            isMonitoringLoaded = false;
            MinOf1MonitoredLine = false;
            isDeviceReady = false;
            isConsoleStarted = false;

            // These two flags are set to true, not cleared, marking the speed dial and directory
            // data for reset.
            speedDialReset = true;
            directoryReset = true;
            
            //Reload profile and Restart Service
            CallHistoryService.Reinit();

            EventManager.RaiseStatusBarStatus(LanguageService.Current.StatusBarStatusLoading);

            Logger.Log("[MainWindow->goToSettings]command Init", Logger.LEVEL.INFO);

            // Application configuration is read again from the app settings before the device
            // reset and the context reload.
            ApplicationConfigurationService.Init(ConfigurationManager.AppSettings);
            
            Logger.Log("[MainWindow->goToSettings]command ApplicationConfigurationService.Init Called", Logger.LEVEL.INFO);
            // The device reset acts on the live profile, which has already been saved with the
            // edited values by the time GoToSettingsWindow calls Logout.
            ProfileConfigurationService.Current.Profile.ResetDevice();
            
            Logger.Log("[MainWindow->goToSettings]command ProfileConfigurationService.Current.Profile.resetDevice()", Logger.LEVEL.INFO);
            // The context is reloaded before the old session is removed.
            this.InicializateContext();
            
            Logger.Log("[MainWindow->goToSettings]command InicializateContext()", Logger.LEVEL.INFO);
            // RemoveLastSession runs before ClearSessionData, so monitoring stops before the calls
            // and parked calls are removed.
            this.RemoveLastSession();
            
            Logger.Log("[MainWindow->goToSettings]command RemoveLastSession()", Logger.LEVEL.INFO);
            // Session data is cleared before the monitored points and automation flags.
            this.ClearSessionData();

            Logger.Log("[MainWindow->goToSettings]command ClearSessionData()", Logger.LEVEL.INFO);
            // Clear Status Request Timers
            MonitoringService.ClearMonitoredPoints();

            // Clear Automation verification Flags
            SetAutomationProfileConfigFlags();

            Logger.Log("[MainWindow->goToSettings]command SetAutomationProfileConfigFlags()", Logger.LEVEL.INFO);
            // Reset all data and 
            ProfileConfigurationService.Current.RestartServices();

        }

        private void chagePhoneConfiguration(Profile profileToVerify)
        {
        }

        /// <summary>
        /// Deletes the local cache file when allowed, empties the automation busy day data and the
        /// grid column layouts, refreshes both grids, and removes all parked calls and active
        /// calls.
        /// </summary>
        private void ClearSessionData()
        {
            // The condition reduces to "not (server managed and remoted CSV directory)". Only a
            // server-managed console using RemotedCSVDirectoryService keeps its cache file; a
            // console that is not server managed always deletes it.
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer && !(ProfileConfigurationService.Current.Profile.DirectoryService is RemotedCSVDirectoryService)
                || (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer == false))
            {
                CacheFileMemory.DeleteCacheFile();
            }

            // Column layouts are cleared before the grid refresh, so the grids redraw without the
            // old columns.
            AutomationBusyDay.Clear();
            LayoutService.Instance.ClearDirectoryGridViewColumnsInfo();
            LayoutService.Instance.ClearSpeedDialGridViewColumnsInfo();

            // The directory grid is refreshed first, then the speed dial grid.
            EventManager.UpdateDirectoryGrid();
            EventManager.UpdateSpeedDialGrid();

            // Clear Parked Call
            EventManager.RemoveAllParkedCall();

            // Clear Calls
            EventManager.RemoveAllCalls();
            
        }

        /// <summary>
        /// Logout's only step that runs on the UI thread, and it returns only after line monitoring
        /// has stopped.
        /// </summary>
        private void RemoveLastSession()
        {
            // Dispatcher.Invoke is synchronous, so this blocks until StopLineMonitoring finishes
            // on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(StopLineMonitoring));
        }

        /// <summary>
        /// Checks if the connection is valid  
        /// </summary>
        /// <param name="profileToVerify">Profile to be verified</param>
        /// <returns></returns>
        private bool VerifyValidPasswords(Profile profileToVerify)
        {
            // Calls the two-argument overload with alerts on; GoToSettingsWindow and
            // ResetConfigPassword both use this form.
            return VerifyValidPasswords(profileToVerify, true);
        }

        /// <summary>
        /// Returns false when ValidateFillProfile fails or when a validation call throws. Otherwise
        /// it returns true, whatever the second round of calls returns.
        /// </summary>
        private bool VerifyValidPasswords(Profile profileToVerify, bool alert_for_error)
        {
            // Fill validation, including the device selection check, comes first, and its failure
            // skips the alerting validation below.
            if (!ValidateFillProfile(profileToVerify))
            {
                return false;
            }

            try
            {
                // Only this call gets the caller's alert flag; its return value is ignored, so
                // only an exception can make the check fail here.
                ValidateCucmIp(profileToVerify, alert_for_error);
                // ValidateCucmIp and ValidateAxlUrl already ran once inside ValidateFillProfile, so
                // each is called twice per verification.
                ValidateAxlUrl(profileToVerify, false, true, true);
            }
            catch (System.Exception e)
            {
                Logger.Log("[Main.VerifyValidPasswords]Error on VerifyValidPasswords positive for sugestion. Exp msg" + e.Message
                    , Logger.LEVEL.ERROR);
                // The exception is logged and reported as an invalid profile, not passed on.
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null result from either ValidateCucmIp or ValidateAxlUrl fails validation. Exceptions are
        /// logged and also mean false.
        /// </summary>
        private bool ValidateFillProfile(Profile profileToVerify)
        {
            // Validates the CUCM address and the AXL URL without alerts, then asks for a device
            // when the CUCM address changed.
            try
            {
                if (ValidateCucmIp(profileToVerify, false) == null
                    || ValidateAxlUrl(profileToVerify, false, true, true) == null)
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Logger.Log("[Main.ValidateFillProfile]Error on ValidateFillProfile. Exp msg" + e.Message
                    , Logger.LEVEL.ERROR);
                return false;
            }

            // The dialog is created on every call, but it is only shown on the missing device
            // path.
            var dialog = new GenericDialogBox();
            // A changed CUCM address with no device selected in the device combo shows the warning
            // and fails; an unchanged address passes without checking the selection.
            if (IsCucmIpChanged(profileToVerify))
            {
                if (DeviceOptionsControl.ComboDevices.SelectedItem == null)
                {
                    dialog.Owner = this;
                    dialog.DisplayMessage("WARNING", LanguageService.Current.MainWindowMessageConfigChanged);
                    dialog.ShowDialog();
                    return false;
                }
            }
            return true;
        }
    }
}
