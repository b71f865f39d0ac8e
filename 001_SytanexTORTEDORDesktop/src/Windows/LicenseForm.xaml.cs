/*
 * Lets the user license the application in one of two ways: import a .des license file, or send a
 * license key with contact details so LicenseService generates a volume license. The constructor
 * fills the inputs from LicenseService and runs a connectivity check that decides whether the
 * online or the offline panel stays visible. Both routes end by setting DialogResult to true on
 * success. Otherwise the form stays open with a message so the user can try again. After each
 * generation attempt, HandleResponse shows a message for the returned state and raises the
 * license-reload event, whatever the state was.
 */
using Sytanex.TORTEDOR.Services.License;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Desktop.Helpers;

using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for LicenseForm.xaml
    /// </summary>
    public partial class LicenseForm : Window
    {
        #region Private Fields
        /// <summary>
        /// Set once in the constructor from the connectivity check; its only use here is to pick
        /// which of the two panels gets hidden.
        /// </summary>
        private bool isNetworkConnected;
        #endregion

        #region Public Properties

        /// <summary>
        /// Property that gets or sets whether the license status message is displayed when the form is loaded.
        /// </summary>
        public bool IsDisplayMessage { get; internal set; }

        #endregion


        #region Public Methods

        /// <summary>
        /// Constructor of the form
        /// </summary>
        public LicenseForm()
        {

            InitializeComponent();

            this.Icon = GenericHelper.GetWinIcon();

            Logger.Log("The License Form ...", Logger.LEVEL.INFO);
            
            // The hardware id is appended directly to the localized label text, so that text must
            // end with whatever separator should precede the id.
            txtHardwareID.Text = LanguageService.Current.LicenseFormHardwareID + LicenseService.Current.GetHardwareID();

            // Prefills the registration fields from static values held by LicenseService rather
            // than from the Current instance.
            txtFirstName.Text = LicenseService.firstName;
            txtLastName.Text = LicenseService.lastName;
            txtEmail.Text = LicenseService.email;
            txtOrganization.Text = LicenseService.organization;
            txtLicenseKey.Text = LicenseService.licenseKey;
            // This is the same hardware id that GetResultMessage puts into the support message
            // for a FAIL state.
            txtHDHash.Text = LicenseService.Current.GetHardwareID();

            // Only whether the key is empty goes to the log, never the key itself.
            Logger.Log("License Key ... :" + (string.IsNullOrEmpty(LicenseService.licenseKey) ? "not set" : "set"));
            isNetworkConnected = LicenseService.Current.CheckForInternetConnection();
            Logger.Log("isNetworkConnected ... : " + isNetworkConnected);
            // Exactly one of the two panels is hidden. Hidden, unlike Collapsed, still reserves
            // the panel's layout space.
            if (isNetworkConnected)
            {
                pnlOffline.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                pnlOnline.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Return the message for the result
        /// </summary>
        /// <param name="State">the <see cref="LicenseCheckStates"/></param>
        /// <returns>a message to use for a status</returns>
        private string GetResultMessage(LicenseCheckStates State)
        {
            string result = "";

            // Any state not listed, including VALID and both FILE_GENERATED states, falls to the
            // default generation-failed text.
            switch (State)
            {
                case LicenseCheckStates.FAIL:
                    // The localized text is a format string whose placeholder receives the
                    // hardware id, e.g. "{0}" becomes the same id shown in txtHDHash.
                    result = string.Format(LanguageService.Current.LicenseFormLicenseGenerationContactSupport, LicenseService.Current.GetHardwareID());
                    break;
                case LicenseCheckStates.EXPIRED:
                    result = LanguageService.Current.LicenseFormLicenseExpired;
                    break;
                case LicenseCheckStates.REVOKED:
                    result = LanguageService.Current.LicenseFormLicenseRevoked;
                    break;
                case LicenseCheckStates.MAXOUT:
                    result = LanguageService.Current.LicenseFormLicenseMaxOut;
                    break;
                default:
                    result = LanguageService.Current.LicenseFormLicenseGenerationFail;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Event generated when the form is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // IsDisplayMessage has an internal setter, so only code in this assembly can turn it
            // on, and it must be set before the window loads.
            if (IsDisplayMessage)
            {
                // The message is computed twice, once for the box and once for the log line, both
                // from LastLicenseStatus.
                var tmp = CustomMessageBox.Show(GetResultMessage(LicenseService.Current.LastLicenseStatus));
                Logger.Log("Status when the LicenceForm is displayed: " + GetResultMessage(LicenseService.Current.LastLicenseStatus));
            }
        }

        /// <summary>
        /// Event generated when the Import button is clicked.
        /// Import a License File from the local machine.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                DefaultExt = ".des",
                Filter = "Sytanex Compliance & Ops Hub License Files (*.des)|*.des",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };

            var result = ofd.ShowDialog();

            // A cancelled file dialog leaves FileName empty, so the method returns without showing
            // the import error.
            if (string.IsNullOrEmpty(ofd.FileName)) return;

            // The comparison is exact and case-sensitive: a file named "key.DES" skips the import
            // and goes straight to the error message.
            if (Path.GetExtension(ofd.FileName) == ".des")
            {
                bool tryDecrypt = false;
                bool validLicense = false;

                // ImportLicense returns validity and reports through tryDecrypt whether decryption
                // happened; both must be true for the form to close.
                validLicense = LicenseService.Current.ImportLicense(ofd.FileName, out tryDecrypt);
                if (tryDecrypt)
                {
                    if (validLicense)
                    {
                        // Setting DialogResult closes a modal window. The two log calls still run
                        // because the return comes after them.
                        this.DialogResult = true;
                        Logger.Log("Try Decrypt " + tryDecrypt, Logger.LEVEL.INFO);
                        Logger.Log("Valid License " + validLicense, Logger.LEVEL.INFO);
                        return;
                    }
                }

            }


            // Reached for a wrong extension, or when either tryDecrypt or validLicense is false.
            DisplayImportErrorMessage();


        }

        /// <summary>
        /// Display the message with a decription that the License selected was not valid.
        /// </summary>
        private void DisplayImportErrorMessage()
        {
            Logger.Log("Show the error import License message on screen.");
            var result = CustomMessageBox.Show(LanguageService.Current.LicenseFormMessageImportError, LanguageService.Current.LicenseFormMessagetTitleImportError);
        }

        /// <summary>
        /// Email support
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label2_Click(object sender, RoutedEventArgs e)
        {
            // Opens a mail to the configured contact address with a fixed subject and an empty
            // body.
            string to = ApplicationConfigurationService.Current.ContactUsCCMail;
            MailHelper.SendMailWithMailTo(to, "Sytanex.TORTEDOR.Client - Getting Help ", "");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a modal caller sees false, the same as
            // cancelling.
            this.Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // All five fields are required, but IsNullOrEmpty lets text made only of spaces
            // through.
            if (string.IsNullOrEmpty(txtLicenseKey.Text) ||
                 string.IsNullOrEmpty(txtFirstName.Text) ||
                 string.IsNullOrEmpty(txtLastName.Text) ||
                 string.IsNullOrEmpty(txtEmail.Text) ||
                 string.IsNullOrEmpty(txtOrganization.Text))
            {
                MessageBoxResult result = MessageBox.Show("Fill out all information first.");
            }
            else
            {
                Guid guid;
                // The key must parse as a Guid; Guid.TryParse accepts several layouts, e.g. with
                // or without hyphens or braces.
                bool isValidGuid = Guid.TryParse(txtLicenseKey.Text, out guid);
                if (!isValidGuid)
                {
                    MessageBoxResult result = MessageBox.Show("Fill out License Key with a valid key.");
                    return;
                }


                // The cursor is saved so it can be restored after the blocking generation call
                // below.
                Cursor _currentCursor = this.Cursor;

                this.Cursor = Cursors.Wait;

                // The button is disabled and relabeled while the call runs on the UI thread; the
                // changes are undone at the button reset below before the result is handled.
                btnCreateLicense.Content = LanguageService.Current.LicenseFormButtonWait;
                btnCreateLicense.IsEnabled = false;
                LicenseRequest request = new LicenseRequest();

                // Removes tabs and line breaks, e.g. "Ann\r\n" becomes "Ann". The empty check
                // always passes here, because the validation above has already rejected empty
                // fields.
                request.FirstName = !string.IsNullOrEmpty(txtFirstName.Text) ? Regex.Replace(txtFirstName.Text, @"\t|\n|\r", "") : "";

                request.LastName = !string.IsNullOrEmpty(txtLastName.Text) ? Regex.Replace(txtLastName.Text, @"\t|\n|\r", "") : "";

                request.Email = !string.IsNullOrEmpty(txtEmail.Text) ? Regex.Replace(txtEmail.Text, @"\t|\n|\r", "") : "";

                request.Organization = !string.IsNullOrEmpty(txtOrganization.Text) ? Regex.Replace(txtOrganization.Text, @"\t|\n|\r", "") : "";



                // The license key goes in as typed; only the four request fields were stripped of
                // whitespace characters.
                LicenseCheckStates response = LicenseService.Current.GenerateVolumeLicense(txtLicenseKey.Text, request);
                Logger.Log("Call GenerateVolumeLicense ...", Logger.LEVEL.INFO);

                // Writes the license details to the log after the call, whatever the returned
                // state.
                LicenseService.Current.LogLicenceInformation();  

                btnCreateLicense.IsEnabled = true;
                this.Cursor = _currentCursor;
                btnCreateLicense.Content = LanguageService.Current.LicenseFormButtonSubmit;

                // The UI is restored before the result is handled, so the form is usable again
                // when a failure message appears.
                HandleResponse(response);
            }
        }

        /// <summary>
        /// Public, so a caller can pass in any state; it shows one message per state and sets
        /// DialogResult only for success states.
        /// </summary>
        public void HandleResponse(LicenseCheckStates result)
        {

            switch (result)
            {
                case LicenseCheckStates.FAIL:
                    // FAIL and ALREADY_USED show the same support text with the hardware id.
                    MessageBoxResult resultb = CustomMessageBox.Show(string.Format(LanguageService.Current.LicenseFormLicenseGenerationContactSupport, LicenseService.Current.GetHardwareID()));
                    break;
                case LicenseCheckStates.EXPIRED:
                    CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseExpired);
                    break;
                case LicenseCheckStates.REVOKED:
                    var result0 = CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseRevoked);
                    break;
                // Each of the three success states sets DialogResult to true, which closes the
                // modal form; every other state leaves it open for another try.
                case LicenseCheckStates.FILE_GENERATED_AND_VALID:
                    var result1 = CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseRegenerationSuccessful);
                    this.DialogResult = true;
                    break;
                case LicenseCheckStates.MAXOUT:
                    var result2 = CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseMaxOut);
                    break;
                case LicenseCheckStates.VALID:
                    var result3 = CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseGenerationSuccessful);
                    this.DialogResult = true;
                    break;
                // Shows the same text as VALID, not the regeneration text used for
                // FILE_GENERATED_AND_VALID.
                case LicenseCheckStates.FILE_GENERATED_AND_VALID_BUT_EXISTING_LICENSEKEY_WITHOUT_FILE:
                    CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseGenerationSuccessful);
                    this.DialogResult = true;
                    break;
                case LicenseCheckStates.ALREADY_USED:
                    CustomMessageBox.Show(string.Format(LanguageService.Current.LicenseFormLicenseGenerationContactSupport, LicenseService.Current.GetHardwareID()));
                    break;
                default:
                    // Covers any state without its own case.
                    MessageBoxResult result5 = CustomMessageBox.Show(LanguageService.Current.LicenseFormLicenseGenerationFail);
                    break;
            }

            //After generating a license we need to get the new status
            EventManager.RaiseReloadLicenseInformation();

        }




        #endregion
    }
}
