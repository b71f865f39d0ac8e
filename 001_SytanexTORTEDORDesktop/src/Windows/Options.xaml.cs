using System.Collections.Generic;
using System.Windows;
using Sytanex.TORTEDOR.Desktop.Controls.Options;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// The options: the pages edit a copy of the profile, which OK gives back as NewProfile with
    /// what the caller must restart for it. Cancel leaves the profile and the colour scheme as
    /// they were.
    /// </summary>
    public partial class Options : Window
    {
        private readonly Profile _profile;

        public Options(Profile profile)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();

            _profile = profile;
            Load(profile);
        }

        /// <summary>
        /// The pages show a copy of the profile, which OK gives back; after the server page got
        /// the configuration, a copy of the profile it downloaded.
        /// </summary>
        public void Load(Profile profile)
        {
            NewProfile = profile.Copy();

            // The device search uses the AXL settings of the configuration service, which only
            // the wizard sets otherwise.
            ProfileConfigurationService.Current.AxlIPs = new List<string> { profile.AxlPrimaryUrl ?? "", profile.AxlSecondUrl ?? "", profile.AxlThirdUrl ?? "" };
            ProfileConfigurationService.Current.AxlUserName = profile.AxlUserName;
            ProfileConfigurationService.Current.AxlPassword = profile.AxlPassword;

            // These page flags are static and only ever set, so each dialog starts them anew.
            DirectorySourceControl.csvFileChanged = false;
            DirectorySourceControl.cucmRefreshChanged = false;

            server.Load(NewProfile);
            callManager.Load(NewProfile);
            deviceOptions.Load(NewProfile);
            dialRules.Load(NewProfile);
            dialRules.ShowDialRules();
            // The rule pages share a static flag that tells directory rules from dial rules, so
            // the directory rules are shown last.
            directoryRules.Load(NewProfile);
            directoryRules.ShowDirectoryRules();
            directorySource.Load(NewProfile);
            exchangeOptions.Load(NewProfile);
            queueSettings.Load(NewProfile);
            themeSelection.SelectCurrent();
            languageControl.SelectedLanguage = profile.Culture;
            languageControl.cmbLanguages.SelectedValue = profile.Culture;

            chkDebugMode.IsChecked = profile.IsDebugMode;
            chkAutoFocus.IsChecked = profile.IsAutoFocus;
            chkDisableHLOG.IsChecked = profile.IsDisableHLOG;
            chkSpeedDialMultiPartition.IsChecked = profile.IsSpeedDialMultiPartition;
        }

        public Profile NewProfile { get; private set; }

        public bool ConsoleNeedsRestart { get; private set; }

        public bool IsServerOptionChanged { get; private set; }

        /// <summary>Changed directory rules, or a directory source read anew.</summary>
        public bool IsDirectoryRulesChanged { get; private set; }

        public bool IsRealTimeServiceChanged { get; private set; }

        /// <summary>The chosen culture name; empty when the language is unchanged.</summary>
        public string NewLanguage { get; private set; } = string.Empty;

        /// <summary>No page here edits the user parameters, so there are none to save.</summary>
        public bool IsUserConfigChanged
        {
            get { return false; }
        }

        public Dictionary<string, int> UserSettingsDictionary { get; } = new Dictionary<string, int>();

        public bool GetFocusStatus
        {
            get { return chkAutoFocus.IsChecked == true; }
        }

        public bool GetDebugModeStatus
        {
            get { return chkDebugMode.IsChecked == true; }
        }

        public bool GetIsDisableHLOGStatus
        {
            get { return chkDisableHLOG.IsChecked == true; }
        }

        public bool GetSpeedDialMultiPartitionStatus
        {
            get { return chkSpeedDialMultiPartition.IsChecked == true; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            NewProfile = server.Save(NewProfile);
            NewProfile = callManager.Save(NewProfile);
            NewProfile = deviceOptions.Save(NewProfile);
            NewProfile = directorySource.Save(NewProfile);
            NewProfile = exchangeOptions.Save(NewProfile);
            NewProfile = queueSettings.Save(NewProfile);
            NewProfile = settings.Save(NewProfile);

            // Changed LDAP, MySQL or MS SQL settings are kept only once they connect; the dialog
            // stays open otherwise.
            string error = directorySource.ApplyLDAPChanges(NewProfile) ?? directorySource.ApplyMySqlChanges(NewProfile)
                ?? directorySource.ApplyMSSqlChanges(NewProfile);
            if (error != null)
            {
                CustomMessageBox.Show(this, error);
                return;
            }

            ConsoleNeedsRestart = ProfileChanges.NeedsConsoleRestart(_profile, NewProfile);
            IsServerOptionChanged = ProfileChanges.IsServerOptionChanged(_profile, NewProfile);
            IsDirectoryRulesChanged = directoryRules.GetDirectoryChangeState()
                || DirectorySourceControl.csvFileChanged
                || DirectorySourceControl.cucmRefreshChanged;
            IsRealTimeServiceChanged = queueSettings.IsChanged;
            string language = languageControl.SelectedLanguage;
            NewLanguage = string.IsNullOrEmpty(language) || language == _profile.Culture ? string.Empty : language;

            themeSelection.CommitCurrentScheme();
            DialogResult = true;
        }

        /// <summary>Debug mode is checked only once the operator confirms it.</summary>
        private void chkDebugMode_Click(object sender, RoutedEventArgs e)
        {
            if (chkDebugMode.IsChecked != true)
                return;
            var arg = new DebugDialogWindowEventArg();
            EventManager.RaiseOpenDebugDialogWindow(arg);
            chkDebugMode.IsChecked = arg.InDebugMode;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            if (DialogResult != true)
                themeSelection.RollbackCurrentScheme();
            directorySource.RemoveEventHandlers();
        }
    }
}
