/*
 * Lets a user prove their knowledge of the CUCM application credentials stored in the current
 * profile before choosing a new configuration password. Verify trims both fields, compares them
 * with the profile and records the outcome in ValidCredentials. The new-password boxes are enabled
 * only when that check succeeds. Any later edit to the credential fields clears ValidCredentials
 * and disables OK and both new-password boxes, so the user must verify again. Edits to the
 * new-password pair turn both borders red and disable OK while the two entries differ. Font size
 * and weight follow the profile and the shared font events, as in the plain password dialog.
 */
namespace Sytanex.TORTEDOR.Desktop.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Sytanex.TORTEDOR.EventManagers.Classes;
    using Sytanex.TORTEDOR.EventsArgs.Events;
    using Sytanex.TORTEDOR.Services.Config;
    using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

    /// <summary>
    /// Interaction logic for ResetPasswordEntry.xaml
    /// </summary>
    public partial class ResetPasswordEntry : Window
    {
        #region Fields

        /// <summary>
        /// This is the border brush the XAML gave the new-password box. It is kept so a mismatch
        /// highlight can be undone without hard-coding a colour.
        /// </summary>
        private Brush defaultPwdBrush;

        #endregion Fields

        #region Constructors and Destructors

        public ResetPasswordEntry()
        {
            this.InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
            this.txtCucmUsername.Focus();
            // The brush is read here, before any change handler can paint the border red.
            this.defaultPwdBrush = this.txtNewConfigPassword.BorderBrush;
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public string CucmPassword
        {
            get
            {
                return this.txtCucmPassword.Password;
            }
        }

        public string CucmUsername
        {
            get
            {
                return this.txtCucmUsername.Text;
            }
        }

        public string NewConfigPassword
        {
            get
            {
                // When the entries differ, this returns an empty string, so a caller cannot tell a
                // mismatch from two empty boxes.
                if (this.PasswordsMatch())
                    return this.txtNewConfigPassword.Password;
                return "";
            }
        }

        /// <summary>
        /// Flags if the entered credentials were verified as valid
        /// </summary>
        public bool ValidCredentials;

        #endregion Public Properties

        #region Methods

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Compares the credentials with the ones stored in the current profile
        /// </summary>
        private void CheckIfCucmCredentialsAreValid(string username, string password)
        {
            var currentProfile = ProfileConfigurationService.Current.Profile;
            // If there is no profile, the result is a failed check rather than an exception.
            if (currentProfile == null)
            {
                this.ValidCredentials = false;
                return;
            }
            // The == comparison is exact and case-sensitive, so "Admin" against a stored "admin"
            // fails.
            this.ValidCredentials = currentProfile.CUCMAppUser == username
                                    && currentProfile.CUCMAppPassword == password;
        }

        /// <summary>
        /// Verifies if the credentails are valid, or inform the user about the negative outcome
        /// </summary>
        private bool IsValidCredentials(string user, string pwd)
        {
            // The outcome is stored in the ValidCredentials field. btnVerify_Click reads that
            // field and ignores this method's return value.
            this.CheckIfCucmCredentialsAreValid(user, pwd);

            if (!this.ValidCredentials)
            {
                // The message is shown only on failure. A successful check shows nothing and only
                // enables the new-password boxes.
                CustomMessageBox.Show(LanguageService.Current.ResetPasswordEntryInvalidCredentials);
            }
            return this.ValidCredentials;
        }

        private void txtPassword_Changed(object sender, RoutedEventArgs e)
        {
            if (this.PasswordsMatch())
            {
                this.ChangePasswordTextboxesToDefaultColor();
            }
            else
            {
                this.IndicatePasswordDoesNotMatch();
            }
        }

        private void ChangePasswordTextboxesToDefaultColor()
        {
            this.txtNewConfigPassword.BorderBrush = this.defaultPwdBrush;
            this.txtNewConfigPasswordConfirm.BorderBrush = this.defaultPwdBrush;
            this.btnOk.IsEnabled = true;
        }

        private void IndicatePasswordDoesNotMatch()
        {
            this.txtNewConfigPassword.BorderBrush = Brushes.Red;
            this.txtNewConfigPasswordConfirm.BorderBrush = Brushes.Red;
            this.btnOk.IsEnabled = false;
        }

        private bool PasswordsMatch()
        {
            // Two empty boxes count as matching, so clearing both re-enables OK.
            return this.txtNewConfigPassword.Password == this.txtNewConfigPasswordConfirm.Password;
        }

        /// <summary>
        /// Start the validation process of the credentials entered
        /// </summary>
        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            var username = this.txtCucmUsername.Text.Trim();
            // Because of the trim, " admin " is checked as "admin". The CucmUsername and
            // CucmPassword properties still return the untrimmed text.
            var password = this.txtCucmPassword.Password.Trim();
            this.IsValidCredentials(username, password);
            // This chained assignment enables or disables both new-password boxes together,
            // following the verification outcome.
            this.txtNewConfigPasswordConfirm.IsEnabled = this.txtNewConfigPassword.IsEnabled = this.ValidCredentials;
        }

        /// <summary>
        /// Events executed when any kind of change happens to these textboxes and passwords
        /// </summary>
        private void Credentials_Changed(object sender, RoutedEventArgs e)
        {
            // Verify is available only when both fields hold at least one non-whitespace
            // character.
            this.btnVerify.IsEnabled = this.txtCucmUsername.Text.Trim().Length > 0 && this.txtCucmPassword.Password.Trim().Length > 0;
            // Any edit invalidates an earlier verification. OK and the new-password boxes stay
            // locked until Verify succeeds again.
            this.btnOk.IsEnabled = false;
            this.txtNewConfigPassword.IsEnabled = false;
            this.txtNewConfigPasswordConfirm.IsEnabled = false;
            this.ValidCredentials = false;
        }


        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // Font handling here mirrors the password dialog. Each handler added on load is
            // removed in OnClosed.
            EventManager.ChangeFontSizeEvent += this.EventManager_ChangeFontSizeEvent;

            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += this.ChangeBoldnessEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unsubscribing stops the static events from keeping this closed window alive and
            // updating it.
            EventManager.ChangeFontSizeEvent -= this.EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= this.ChangeBoldnessEvent;
        }


        #endregion Methods

        void ChangeBoldnessEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
