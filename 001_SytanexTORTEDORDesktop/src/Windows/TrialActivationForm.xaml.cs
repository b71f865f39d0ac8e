/*
 * Collects a first name, last name and email to request a trial licence, prefilled from static
 * LicenseService fields and showing the machine's hardware id. On submit, button1_Click validates
 * the fields, collapses whitespace, calls GetTrialLicense synchronously and hands the resulting
 * LicenseCheckStates to HandleResponse. HandleResponse either shows a message, switches from the
 * trial panel to the licence panel, or closes the dialog, and in every case raises the
 * reload-licence-information event. Callers can set IsDisplayMessage before showing the window to
 * get a status message on load, and after it closes can read IsClosedClicked to tell a plain close
 * from Continue. Continue works through IsContinueClicked, which OnClosed reads while the window
 * is closing.
 */
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.Logging;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for TrialActivationForm.xaml
    /// </summary>
    public partial class TrialActivationForm : Window
    {
        /// <summary>
        /// Read only in Window_Loaded, so it takes effect only if set before the window loads.
        /// </summary>
        private bool _isDisplayMessage = false;

        /// <summary>
        /// Set to true by OnClosed for any close not started by Continue, including btnOK_Click and
        /// a ResourceActivated close from HandleResponse.
        /// </summary>
        private bool _isClosedClicked = false;

        public bool IsDisplayMessage
        {
            get { return _isDisplayMessage; }
            internal set { _isDisplayMessage = value; }
        }

        public bool IsClosedClicked
        {
            get { return _isClosedClicked; }
            internal set { _isClosedClicked = value; }
        }

        /// <summary>
        /// Set only by btnActivate_Click; it stays set, so any later close also skips the
        /// IsClosedClicked update.
        /// </summary>
        private bool _IsContinueClicked = false;

        private bool IsContinueClicked
        {
            get { return _IsContinueClicked; }
            set { _IsContinueClicked = value; }
        }

        /// <summary>
        /// Get message to display for the license validation state
        /// </summary>
        /// <param name="licenseState"></param>
        /// <returns></returns>
        private string GetMessageFromLicenseStatus(LicenseCheckStates licenseState)
        {
            string message = "";
            // Maps a licence state to localized text; InvalidHardwareID fills the support
            // message's format placeholder with the current hardware id, and any unlisted state,
            // such as Success or MachineChanged, falls to the generic generation-failure text.
            switch (licenseState)
            {
                case LicenseCheckStates.LicenseRevoked:
                    message = LanguageService.Current.LicenseFormLicenseRevoked;
                    break;
                case LicenseCheckStates.LicenseExpired:
                    message = LanguageService.Current.LicenseFormLicenseExpired;
                    break;
                case LicenseCheckStates.InvalidHardwareID:
                    message = string.Format(
                        LanguageService.Current.LicenseFormLicenseGenerationContactSupport,
                        LicenseService.Current.GetHardwareID());
                    break;
                case LicenseCheckStates.MaxActivationReached:
                    message = LanguageService.Current.LicenseFormLicenseMaxOut;
                    break;
                default:
                    message = LanguageService.Current.LicenseFormLicenseGenerationFail;
                    break;
            }

            return message;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrialActivationForm()
        {
            // Must run first, since the text boxes assigned below are created by
            // InitializeComponent.
            InitializeComponent();
            IsClosedClicked = false;
            IsContinueClicked = false;

            Icon = GenericHelper.GetWinIcon();
            Logger.Log("Start Trial activation Screen", Logger.LEVEL.TRACE);

            // Prefills from static LicenseService fields rather than from LicenseService.Current,
            // so values already held there reappear in the form.
            tbFirstName.Text = LicenseService.firstName;
            tbLastName.Text = LicenseService.lastName;
            tbEmail.Text = LicenseService.email;
            // Read-only, so the displayed id always comes from the licence service and can't be edited.
            tbHardwareId.Text = LicenseService.Current.GetHardwareID();
            // Only records whether a trial key is present, not the key itself.
            Logger.Log("Trial License :" + (string.IsNullOrEmpty(LicenseService.licenseKey) ? "not set" : "set"), Logger.LEVEL.INFO);
            // The connectivity result is stored in IsInternetConnected and logged.
            IsInternetConnected = LicenseService.Current.CheckForInternetConnection();
            Logger.Log("IsInternet Connected : " + IsInternetConnected, Logger.LEVEL.INFO);
        }

        /// <summary>
        /// To validate Email
        /// </summary>
        /// <param name="Email"></param>
        /// <returns></returns>
        private bool IsValid_Email(string Email)
        {
            if (Regex.IsMatch(Email,@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*)@(?:(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
            {
                if (Email.StartsWith(".") == false)
                    if (Email.StartsWith("-") == false)
                        if (Email.EndsWith("-") == false)
                            if (Email.Contains(" ") == false)
                                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the close form event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // IsClosedClicked stays false when Continue was pressed, because btnActivate_Click
            // sets IsContinueClicked before closing.
            if (IsContinueClicked == false)
            {
                // Callers read this after ShowDialog returns to learn the window was dismissed
                // without Continue.
                IsClosedClicked = true;
                base.OnClosed(e);
            }
        }

        private bool IsInternetConnected = false;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets to the trial panel on every load; only HandleResponse switches to the licence
            // panel.
            trialActivateStackPanel.Visibility = Visibility.Visible;

            //License form
            activateLicenseStackPanel.Visibility = Visibility.Hidden;
            // The message is built from LastLicenseStatus, the state left by the last licence
            // check, and the box's result is not used.
            if (IsDisplayMessage)
            {
                MessageBoxResult messageBoxResult =
                CustomMessageBox.Show(
                GetMessageFromLicenseStatus(LicenseService.Current.LastLicenseStatus));
                Logger.Log("Displaying License Form with message :" + GetMessageFromLicenseStatus(LicenseService.Current.LastLicenseStatus), Logger.LEVEL.INFO);
            }
        }

        /// <summary>
        /// Hands the configured contact address to MailHelper.SendMailWithMailTo.
        /// </summary>
        private void label2_Click(object sender, RoutedEventArgs e)
        {
            string contactMail = ApplicationConfigurationService.Current.ContactUsCCMail;
            MailHelper.SendMailWithMailTo(contactMail, "subject", "");
        }

        /// <summary>
        /// Closes without setting IsContinueClicked, so OnClosed marks the window as closed by the
        /// user.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the activation request  button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, RoutedEventArgs e_)
        {
            // Only empty fields are rejected here; a name of only spaces gets past this check.
            if (string.IsNullOrEmpty(tbFirstName.Text) ||
                string.IsNullOrEmpty(tbLastName.Text) ||
                string.IsNullOrEmpty(tbEmail.Text))
            {
                MessageBox.Show(LanguageService.Current.TrialValidationMsg);
                return;
            }

            if (!IsValid_Email(tbEmail.Text))
            {
                MessageBox.Show(LanguageService.Current.TrialInvalidEmail);
                return;
            }

            // The previous cursor is kept so it can be restored once the blocking GetTrialLicense
            // call returns, since the request runs on the UI thread.
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.Wait;
            btnActivate.Content = LanguageService.Current.LicenseFormButtonWait;
            btnActivate.IsEnabled = false;
            LicenseRequest licenseRequest = new LicenseRequest();
            // Collapses each run of whitespace to one space: "Anne \t Marie" becomes "Anne Marie",
            // and a leading run stays as a single leading space because nothing is trimmed.
            string pattern = "\\s+";
            string replacement = " ";
            licenseRequest.FirstName = !string.IsNullOrEmpty(tbFirstName.Text) ? Regex.Replace(tbFirstName.Text, pattern, replacement) : "";
            licenseRequest.LastName = !string.IsNullOrEmpty(tbLastName.Text) ? Regex.Replace(tbLastName.Text, pattern, replacement) : "";
            licenseRequest.Email = !string.IsNullOrEmpty(tbEmail.Text) ? Regex.Replace(tbEmail.Text, pattern, replacement) : "";

            // Runs synchronously; the returned state is passed unchanged to HandleResponse after
            // the UI is restored.
            LicenseCheckStates result = LicenseService.Current.GetTrialLicense(licenseRequest);
            Logger.Log($"HVK License Server Activation Response. State -  ", Logger.LEVEL.TRACE);
            LicenseService.Current.LogLicenceInformation();

            // The button and cursor are restored before HandleResponse, whose modal boxes would
            // otherwise appear over a disabled form.
            btnActivate.IsEnabled = true;
            this.Cursor = cursor;
            btnActivate.Content = LanguageService.Current.LicenseFormButtonSubmit;
            HandleResponse(result);
        }

        /// <summary>
        /// Success and MachineChanged switch to the licence panel; InvalidHardwareID and
        /// LicenseCopied both show the support text with the hardware id; ResourceActivated closes
        /// the dialog; other states show a single message and leave the form open for another try.
        /// </summary>
        public void HandleResponse(LicenseCheckStates result)
        {
            switch (result)
            {
                case LicenseCheckStates.InvalidHardwareID:
                    MessageBoxResult messageBoxResult3 =
                 CustomMessageBox.Show(
                 string.Format(LanguageService.Current.LicenseFormLicenseGenerationContactSupport,
                 LicenseService.Current.GetHardwareID()));
                    break;
                case LicenseCheckStates.LicenseExpired:
                    MessageBoxResult messageBoxResult =
                CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseExpired);
                    break;
                case LicenseCheckStates.LicenseRevoked:
                    MessageBoxResult messageBoxResult2 =
                    CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseRevoked);
                    break;
                case LicenseCheckStates.MachineChanged:
                    trialActivateStackPanel.Visibility = Visibility.Hidden;
                    activateLicenseStackPanel.Visibility = Visibility.Visible;

                    MessageBoxResult messageBoxResult5 =
               CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseRegenerationSuccessful);
                    break;
                case LicenseCheckStates.MaxActivationReached:
                    MessageBoxResult messageBoxResult6 =
                    CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseMaxOut);
                    break;
                case LicenseCheckStates.Success:
                    trialActivateStackPanel.Visibility = Visibility.Hidden;
                    activateLicenseStackPanel.Visibility = Visibility.Visible;
                    break;
                case LicenseCheckStates.InternetConnectionFailed:
                    MessageBoxResult messageBoxResult8 =
                    CustomMessageBox.Show("Internet connection required");
                    break;
                case LicenseCheckStates.ResourceActivated:
                    MessageBoxResult messageBoxResult7 =
                CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseGenerationSuccessful);

                    // Setting DialogResult closes the window and requires it to have been opened
                    // with ShowDialog; because IsContinueClicked is still false, OnClosed then
                    // sets IsClosedClicked to true.
                    this.DialogResult = true;
                    break;
                case LicenseCheckStates.LicenseCopied:
                    MessageBoxResult messageBoxResult4 =
                 CustomMessageBox.Show(string.Format(LanguageService.Current.LicenseFormLicenseGenerationContactSupport,
                 LicenseService.Current.GetHardwareID()));
                    break;
                default:
                    MessageBoxResult messageBoxResult1 =
                    CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseGenerationFail);
                    break;
            }
            // Raised after every outcome, failures included, so listeners reload licence
            // information whatever the result.
            Sytanex.TORTEDOR.EventManagers.Classes.EventManager.RaiseReloadLicenseInformation();
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before closing, because OnClosed reads it while the window is closing.
            // Setting DialogResult closes the window; it is true only when a licence granted here
            // now passes the check, so the program starts.
            IsContinueClicked = true;
            DialogResult = LicenseService.Current.LicenseCheck();
        }
    }
}
