/*
 * Runs a modal setup wizard that takes a Profile through up to five steps (server choice, call
 * manager and AXL addresses, device options, dial rules, configuration password) and shows one
 * step control at a time. Next and Back find out which control is visible and act on that, so
 * visibility is the only record of the current step. Each Next saves the visible control into
 * Profile before moving on. The call manager step first checks both address sets through
 * AxlService and stays put if either check throws. Closes that the code sets up itself pass
 * _isClosableWindow; any other close asks the user to confirm.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for InitialConfigWizard.xaml
    /// </summary>
    public partial class InitialConfigWizard : Window
    {
        #region private members

        /// <summary>
        /// Set just before each DialogResult assignment in this class, so Window_Closing lets that
        /// close through without a prompt. While it is false, closing from the title bar or with
        /// Alt+F4 asks the cancel question first.
        /// </summary>
        private bool _isClosableWindow = false;

        private Profile _profile;

        /// <summary>
        /// One instance lasts for the window's lifetime and serves as DataContext for
        /// PasswordControl and NextBtn. Its IsComplete enables Finish, and its Password is copied
        /// into Profile.ConfigPassword on finish. A value typed here therefore survives going Back
        /// and then Next again.
        /// </summary>
        private readonly PasswordModel _passwordModel = new PasswordModel();

        #endregion
        #region public members

        /// <summary>
        /// The icon comes from GenericHelper first and is then replaced by the configured AppLogo
        /// when one is set. A bad URI or an image that fails to load is only logged, and the first
        /// icon stays.
        /// </summary>
        public InitialConfigWizard(Profile profile)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            Profile = profile;
            
            var logo = ApplicationConfigurationService.Current.AppLogo;
            try
            {
                if (!string.IsNullOrEmpty(logo))
                {
                    // RelativeOrAbsolute accepts both a full path or URI and a relative one.
                    var uri = new Uri(logo, UriKind.RelativeOrAbsolute);
                    Icon = System.Windows.Media.Imaging.BitmapFrame.Create(uri);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("IntialConfigWix: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        /// <summary>
        /// Replaced by the value each step's Save returns, so the caller reads the finished profile
        /// here after ShowDialog returns true.
        /// </summary>
        public Profile Profile
        {
            get { return _profile; }
            private set { _profile = value; }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Checks the steps in a fixed order and returns the first visible one. Each Show method
        /// leaves exactly one step visible. A null result makes both Next and Back do nothing.
        /// </summary>
        private Controls.BaseControl VisibleControl
        {
            get
            {
                if (Server.Visibility == Visibility.Visible)
                    return Server;
                if (CallManagerControl.Visibility == Visibility.Visible)
                    return CallManagerControl;
                if (DeviceOptionsControl.Visibility == Visibility.Visible)
                    return DeviceOptionsControl;
                if (DialRulesControl.Visibility == Visibility.Visible)
                    return DialRulesControl;
                if(PasswordControl.Visibility == Visibility.Visible)
                    return PasswordControl;
                return null;
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps each step's layout space reserved.
        /// </summary>
        private void SetAllStepsVisibilities(Visibility serverVisible, Visibility callManagerVisible
            , Visibility deviceOptionsVisible, Visibility dialRulesOptionsVisible, Visibility passwordControl)
        {
            Server.Visibility = serverVisible;
            CallManagerControl.Visibility = callManagerVisible;
            DeviceOptionsControl.Visibility = deviceOptionsVisible;
            DialRulesControl.Visibility = dialRulesOptionsVisible;
            PasswordControl.Visibility = passwordControl;
        }

        /// <summary>
        /// Copies the stored passwords into their confirm properties so the confirmation fields
        /// start equal to the saved values. All controls are loaded before the first step is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Profile.AxlPasswordConfirm = Profile.AxlPassword;
            Profile.CUCMAppPasswordConfirm = Profile.CUCMAppPassword;
            CallManagerControl.Load(Profile);
            DialRulesControl.Load(Profile);
            DialRulesControl.ShowDialRules();
            Server.Load(Profile);
            ShowServerControl();
        }

        /// <summary>
        /// Writes the trimmed AXL addresses and credentials to ProfileConfigurationService.Current,
        /// which is separate from Profile. Addresses and user names are logged, but the password is
        /// not.
        /// </summary>
        private void SaveCallManager()
        {
            Logger.Log("==================== Deatils of the UI fields ", Logger.LEVEL.INFO);

            var cucm1 = CallManagerControl.CUCMAddress1.Text.Trim();
            Logger.Log($"The first AXL IP is {cucm1}", Logger.LEVEL.INFO);

            var cucm2 = CallManagerControl.CUCMAddress2.Text.Trim();
            Logger.Log($"The first AXL IP is {cucm2}", Logger.LEVEL.INFO);

            var cucm3 = CallManagerControl.CUCMAddress3.Text.Trim();
            Logger.Log($"The first AXL IP is {cucm3}", Logger.LEVEL.INFO);

            var axlAddress = CallManagerControl.AXLAddress.Text.Trim();
            Logger.Log($"The AXL IP address is {axlAddress}", Logger.LEVEL.INFO);

            var axlAddress2 = CallManagerControl.AXLAddress2.Text.Trim();
            Logger.Log($"The second AXL IP address is {axlAddress2}", Logger.LEVEL.INFO);

            var axlAddress3 = CallManagerControl.AXLAddress3.Text.Trim();
            Logger.Log($"The third AXL IP address is {axlAddress3}", Logger.LEVEL.INFO);

            var axlUserName = CallManagerControl.AXLAppUserName.Text.Trim();
            Logger.Log($"The AXL uername is {axlUserName}", Logger.LEVEL.INFO);

            var axlUserNameFromUI = CallManagerControl.AXLAppUserName.Text.Trim();
            Logger.Log($"The AXL user name from the UI is {axlUserNameFromUI}", Logger.LEVEL.INFO);

            var axlPassword = CallManagerControl.AXLAppPassword.Password.Trim();

            // Keeps all three entries in field order, including empty strings for blank fields.
            // AxlIP gets only the first.
            var axlIPs = new System.Collections.Generic.List<string>();
            axlIPs.Add(axlAddress);
            axlIPs.Add(axlAddress2);
            axlIPs.Add(axlAddress3);

            ProfileConfigurationService.Current.AxlIP = axlAddress;  // Primary/HA IP
            ProfileConfigurationService.Current.AxlIPs = axlIPs;

            ProfileConfigurationService.Current.AxlUserName = axlUserNameFromUI;
            ProfileConfigurationService.Current.AxlPassword = axlPassword;
            
        }

        private void ShowServerControl()
        {
            // The first step has no Back. NextBtn, CUCMAdd1Grid, cucmAdd2Rw and OkBtn take the
            // server control's DataContext, so their bindings follow that control's model.
            SetAllStepsVisibilities(Visibility.Visible, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden);
            Title = LanguageService.Current.CallManagerControlHeader;
            QuestionLabel.Text = LanguageService.Current.InitialConfigWizardTextCallManager;
            BackBtn.IsEnabled = false;
            NextBtn.DataContext = Server.DataContext;
            CUCMAdd1Grid.DataContext = Server.DataContext;
            cucmAdd2Rw.DataContext = Server.DataContext;
            OkBtn.DataContext = Server.DataContext;
        }

        private void ShowCallManagerControl()
        {
            SetAllStepsVisibilities(Visibility.Hidden, Visibility.Visible, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden);
            Title = LanguageService.Current.CallManagerControlHeader;
            QuestionLabel.Text = LanguageService.Current.InitialConfigWizardTextCallManager;
            BackBtn.IsEnabled = true;
            // From here on, Next's bindings resolve against Profile instead of the server model.
            NextBtn.DataContext = Profile;
        }
        
        private void ShowDeviceControl()
        {
            // Runs on every entry to this step, including Back from dial rules, so the AXL
            // settings are written again each time.
            SaveCallManager();
            SetAllStepsVisibilities(Visibility.Hidden, Visibility.Hidden, Visibility.Visible, Visibility.Hidden, Visibility.Hidden);
            Title = LanguageService.Current.InitialConfigWizardTitleDevice;
            QuestionLabel.Text = LanguageService.Current.InitialConfigWizardTextDevice;
            BackBtn.IsEnabled = true;
            DeviceOptionsControl.DataContext = DeviceOptionsControl.Model;
            NextBtn.DataContext = DeviceOptionsControl.Model;
        }
        
        private void ShowDialRulesControl()
        {
            SetAllStepsVisibilities(Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Visible, Visibility.Hidden);
            Title = LanguageService.Current.InitialConfigWizardTitleDialRule;
            QuestionLabel.Text = LanguageService.Current.OptionsDialogTitleDialRules;
            DialRulesControl.DialRulesHeader.Content = LanguageService.Current.OptionsDialogTitleDialRules;
            DialRulesControl.DialRulesMessage.Text = LanguageService.Current.ConfigDirectoryRuleDisclaimerFull;
            DialRulesControl.SaveConfigDialRulesButton.Content = LanguageService.Current.InitialConfigWizardTitleDialRule;
            BackBtn.IsEnabled = true;
            // Assigning a local value here replaces the IsComplete binding that the
            // password step puts on this button, so Next is enabled again after going back from
            // that step.
            NextBtn.IsEnabled = true;
        }

        private void ShowPasswordControl()
        {
            SetAllStepsVisibilities(Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Visible);
            Title = LanguageService.Current.InitialConfigWizardTitleShowPassword;
            QuestionLabel.Text = LanguageService.Current.InitialConfigWizardTextShowPassword;
            BackBtn.IsEnabled = true;
            // BackBtn_OnClick restores the Next caption when leaving this step.
            NextBtn.Content = LanguageService.Current.InitialConfigWizardButtonFinish;
            PasswordControl.DataContext = _passwordModel;
            // The binding resolves IsComplete against _passwordModel, which is set as DataContext
            // on the next line. Finish stays disabled until the model reports complete.
            NextBtn.SetBinding(IsEnabledProperty, "IsComplete");
            NextBtn.DataContext = _passwordModel;
        }

        /// <summary>
        /// Saves and validates the visible step, then shows the next one.
        /// </summary>
        private void NextBtn_OnClick()
        {
            if (VisibleControl == Server)
            {
                Profile = Server.Save(Profile);

                // A server setup ends the wizard here with a true result and skips the remaining
                // steps.
                if (!Server.IsUsingServer())
                {
                    ShowCallManagerControl();
                }
                else
                {
                    _isClosableWindow = true;
                    DialogResult = true;
                }
            }
            else if (VisibleControl == CallManagerControl)
            {
                var cucm1 = CallManagerControl.CUCMAddress1.Text.Trim();
                var cucm2 = CallManagerControl.CUCMAddress2.Text.Trim();
                var cucm3 = CallManagerControl.CUCMAddress3.Text.Trim();
                var cucmPassword = CallManagerControl.CUCMAppPassword.Password.Trim();
                var cucmUsername = CallManagerControl.CUCMAppUserName.Text.Trim();

                var ucmUsername = CallManagerControl.AXLAppUserName.Text.Trim();
                var ucmPassword = CallManagerControl.AXLAppPassword.Password.Trim();
                var axlIp1 = CallManagerControl.AXLAddress.Text.Trim();
                var axlIp2 = CallManagerControl.AXLAddress2.Text.Trim();
                var axlIp3 = CallManagerControl.AXLAddress3.Text.Trim();

                // The CUCM set is checked before the AXL set. Return values are ignored, and only
                // an exception matters: it shows a dialog and returns before
                // CallManagerControl.Save, so Profile is unchanged and the step stays visible.
                try
                {
                    AxlService.Instance.GetValidCucm(cucm1, cucm2, cucm3, cucmUsername, cucmPassword);
                }
                catch (Exception ex)
                {
                    ShowErrorMessageDialog("Axl Error", ex.Message);
                    return;
                }

                try
                {
                    AxlService.Instance.GetValidAxl(axlIp1, axlIp2, axlIp3, ucmUsername, ucmPassword);
                }
                catch (Exception ex)
                {
                    ShowErrorMessageDialog("Axl Error", ex.Message);
                    return;
                }

                Profile = CallManagerControl.Save(Profile);
                ShowDeviceControl();
            }
            else if (VisibleControl == DeviceOptionsControl)
            {
                Profile = DeviceOptionsControl.Save(Profile);
                ShowDialRulesControl();
            }
            else if (VisibleControl == DialRulesControl)
            {
                ShowPasswordControl();
            }
            else if (VisibleControl == PasswordControl)
            {
                // The finish step: the password goes into Profile before DialogResult closes the
                // window.
                Profile.ConfigPassword = _passwordModel.Password;
                _isClosableWindow = true;
                DialogResult = true;
            }
        }

        /// <summary>
        /// The dialog is owned by this wizard, and ShowDialog blocks until the user dismisses it.
        /// </summary>
        private void ShowErrorMessageDialog(string dialogTitle, string dialogMessage)
        {
            var messageDialog = new GenericDialogBox();
            messageDialog.DisplayMessage(dialogTitle, dialogMessage);
            messageDialog.Owner = this;
            messageDialog.Activate();
            messageDialog.Focus();
            messageDialog.ShowDialog();
        }

        private void BackBtn_OnClick()
        {
            if (VisibleControl == CallManagerControl)
            {
                ShowServerControl();
            }
            else if (VisibleControl == DeviceOptionsControl)
            {
                ShowCallManagerControl();
            }
            else if (VisibleControl == DialRulesControl)
            {
                ShowDeviceControl();
            }
            else if (VisibleControl == PasswordControl)
            {
                // Returns to the server step when IsUsingServer reports true, otherwise to dial
                // rules.
                if (Server.IsUsingServer())
                {
                    ShowServerControl();
                }
                else
                {
                    ShowDialRulesControl();
                }
                // Restores the Next caption and detaches the model from PasswordControl.
                // _passwordModel itself keeps the entered password.
                NextBtn.Content = LanguageService.Current.InitialConfigWizardButtonNext;
                PasswordControl.DataContext = null;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            NextBtn_OnClick();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            BackBtn_OnClick();
        }

        /// <summary>
        /// Saves only the server step and closes with a true result. The button's DataContext is
        /// the server model set in ShowServerControl.
        /// </summary>
        private void btn_Ok(object sender, RoutedEventArgs e)
        {
            Profile = Server.Save(Profile);
            _isClosableWindow = true;
            DialogResult = true;
        }

        private bool ShowCancelMsgBox()
        {
            MessageBoxResult result = CustomMessageBox.ShowYesNo(LanguageService.Current.InitialConfigWizardCancelMessage, LanguageService.Current.InitialConfigWizardCancelMessageTitle, LanguageService.Current.DialogYesButton, LanguageService.Current.DialogNoButton);
            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Closes with a false result only when the user answers Yes. On No, the wizard stays open
        /// on its current step.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (ShowCancelMsgBox())
            {
                _isClosableWindow = true;
                DialogResult = false;
            }
        }

        /// <summary>
        /// Closing also fires after DialogResult is set. The flag skips the prompt in that case,
        /// and a No answer cancels the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_isClosableWindow)
            {
                if (!ShowCancelMsgBox())
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Builds a file URL from the executable's folder plus the configured HelpContent path.
            // If opening it throws, the error is logged and shown to the user together with the
            // URL.
            string helpUrl = @"file:///" + Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), ApplicationConfigurationService.Current.HelpContent);
            try
            {
                Help.ShowHelp(null, helpUrl);
            }
            catch (Exception)
            {
                Logger.Log("can't Open " + helpUrl, Logger.LEVEL.ERROR);
                Sytanex.TORTEDOR.EventManagers.Classes.EventManager.ShowCustomErrorMessage(LanguageService.Current.InitialConfigWizardHelpOpenMessage + helpUrl, LanguageService.Current.InitialConfigWizardHelpOpenTitle);
            }
        }
        #endregion
    }
}
