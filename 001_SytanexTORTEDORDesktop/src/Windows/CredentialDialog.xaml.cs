/*
 * Shows a modal sign-in dialog that collects a username and password and authenticates the user
 * for the current profile. When the profile is managed by the server or its server use is
 * temporarily disabled, OK first downloads the user's configuration on a background task and
 * checks any license key. It then either applies that configuration and closes, or offers to fall
 * back to local authentication by marking the server temporarily disabled and saving the profile.
 * The local path runs AuthUserService.AuthenticateUser off the UI thread and closes with
 * DialogResult true on success. Static EventManager subscriptions keep the profile and fonts
 * current and are removed in OnClosed.
 */
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Authentication;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.Server;
using System;
using System.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using System.Windows.Media;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Common;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for CredentialDialog.xaml
    /// </summary>
    public partial class CredentialDialog : Window
    {
        /// <summary>
        /// Profile that drives the sign-in path. ReloadProfileEvent replaces it, and btnOk_Click
        /// changes its server flags and may save it.
        /// </summary>
        Profile profile;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CredentialDialog(Profile profile)
        {
            InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
            this.profile = profile;
            // Puts the caret in the username box so the user can start typing at once.
            txtUsername.Focus();

            

            // The event is static, so this subscription is removed in OnClosed; otherwise a closed
            // dialog would keep receiving reloads.
            EventManager.ReloadProfileEvent += ReloadProfileEvent;
            // Version text is the Console label followed by the executing assembly's version.
            tbFiledVersion.Text = Sytanex.TORTEDOR.Common.Texts.Console + Assembly.GetExecutingAssembly().GetName().Version;

            // The company name replaces the default name text only when one is configured;
            // otherwise the XAML text and colour stay.
            if (!string.IsNullOrEmpty(ApplicationConfigurationService.Current.Company_Name))
            {
                tbName.Text = ApplicationConfigurationService.Current.Company_Name;
                tbName.Foreground = Brushes.Black;
            }

        }

        /// <summary>
        /// Get Value of reset property
        /// </summary>
        public bool IsReset
        {
            // Backed by the private reset field, which starts as false.
            get
            {
                return this.reset;
            }
            set
            {
                this.reset = value;
            }
        }

		private void ReloadProfileEvent(object sender, EventArgs e)
		{
			// Takes the freshly loaded profile, so the next OK click uses the reloaded settings
			// rather than the one passed to the constructor.
			this.profile = ProfileConfigurationService.Current.Profile;
		}

		/// <summary>
		/// Gets the username.
		/// </summary>
		/// <value>String Username value.</value>
		public string Username
		{
			get { return txtUsername.Text; }
		}


		/// <summary>
		/// Gets the password.
		/// </summary>
		/// <value>String Password value.</value>
		public string Password
		{
			// Read from a PasswordBox as a plain string each time it is accessed.
			get { return txtPassword.Password; }
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Fonts start from the saved profile, and the subscriptions that follow apply later
			// changes live; OnClosed removes both.
			this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
			EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
			this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
			EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
			// Sets the initial OK state, which stays disabled until both fields have text.
			CheckButtonEvent();
		}

		private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
		{
			this.FontSize = args.FontSize;
		}

		private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
		{
			this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
		}


		/// <summary>
		/// Ok button event.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event Argument</param>
		private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the busy panel for the whole async sequence; the final line hides it
                // again, including after a caught AXLException.
                this.dialogPanel.Visibility = Visibility.Visible;

                // Values are captured once before any await, so the background calls work with
                // what was entered at the moment of the click.
                string usernameCopy = string.Copy(this.Username);
                string passwordCopy = string.Copy(this.Password);

                // Decides whether the local authentication step at the end runs. It is true by
                // default, so a profile with no server involvement goes straight there.
                bool clickedYes = true;

                if (this.profile.IsConsoleManegedByServer || this.profile.IsServerTemporarilyDisabled)
                {
                    // The flags are set back to server-managed before trying, so a profile whose
                    // server use was temporarily disabled retries the server. The change is only
                    // saved if a fallback is chosen below.
                    this.profile.IsConsoleManegedByServer = true;
                    this.profile.IsServerTemporarilyDisabled = false;
                    clickedYes = false;

                    Console.WriteLine("------ TEST----------");


                    //Get config from server, authenticate, save and apply if user has been authenticated
                    var status = await this.DownloadConfigurationForUserAsync(usernameCopy, passwordCopy);


                    //Check if the licence expired on the server or there is no internet connection
                    //If internet connection is available it will try to authenticate licence on join
                    //Log field of function for licence key validation

                    if (!string.IsNullOrEmpty(status.LicenseKey))
                    {
                        // The license key is only checked when the server returned one. With
                        // internet access it is sent to the server for authentication; otherwise a
                        // local license check decides whether to warn the user.
                        if (LicenseService.Current.CheckForInternetConnection())
                        {
                            Logger.Log("LicenseKey: present");
                            ServerService.Instance.AuthenticateServerLicenseKey(status);
                        }
                        else
                        {
                            Logger.Log("In CredentialDialog > btnOK_Click_No internet connection.");

                            if (LicenseService.Current.LicenseCheck())
                            {
                                Logger.Log("LicenseCheck: Success");
                                MessageBoxResult result = CustomMessageBox.Show("No internet connection detected\nLicense Key:" + status.LicenseKey + "\n\nServer license cannot be authorized and can expire after 60 days for Clients", "No Internet Connection");
                            }
                            else
                            {
                                Logger.Log("LicenseCheck: Failed");
                            }
                        }
                    }

                    Console.WriteLine("------ TEST----------: {0}", status);
                    // Three outcomes follow: incompatible server, successful download, or failure.
                    // For an incompatible server, choosing OK disables server use, saves the
                    // profile and sets clickedYes so local authentication runs. Cancel leaves the
                    // dialog open.
                    if (!status.IsServerCompatible)
                    {
						MessageBoxResult result = CustomMessageBox.Show(Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogAuthFailed, "Server Error", MessageBoxButton.OKCancel);

                        if (result == MessageBoxResult.OK)
                        {
                            Logger.Log("ServerIntegrationDialog > btnOk_Click > User selected Yes [TRUE]");
                            this.profile.IsServerTemporarilyDisabled = true;
                            this.profile.IsConsoleManegedByServer = false;
                            ProfileConfigurationService.Current.SaveProfile(this.profile);
                            clickedYes = true;
                        }

                    }
                    else if (status.Result)
                    {
                        // Applies the downloaded configuration off the UI thread. Its result is
                        // only written to the console, and the dialog closes with true either way.
                        bool applyConfig = await ApplyConfig();

                        Console.WriteLine("--------------->TEST {0}", applyConfig);
                        // Setting DialogResult on a window shown with ShowDialog also closes it.
                        this.DialogResult = true;
                    }
                    else
                    {
                        // A 404 or 401 counts as wrong credentials. Only a message is shown,
                        // clickedYes stays false and the dialog stays open for another try. Any
                        // other failure is treated as a lost connection and offers the fallback.
                        if (HttpStatusCode.NotFound == status.HttpStatusCode ||
                            HttpStatusCode.Unauthorized == status.HttpStatusCode)
                        {
                            MessageBoxResult result = CustomMessageBox.Show(Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogInvalidCredentials, Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogAuthFailed);
                        }
                        else
                        {
							MessageBoxResult result = CustomMessageBox.Show(Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogAuthFailed, "Server Connection Lost!", MessageBoxButton.OKCancel);

                            if (result == MessageBoxResult.OK)
                            {
                                Logger.Log("ServerIntegrationDialog > btnOk_Click > User selected Yes [TRUE]");
                                this.profile.IsServerTemporarilyDisabled = true;
                                this.profile.IsConsoleManegedByServer = false;
                                ProfileConfigurationService.Current.SaveProfile(this.profile);
                                clickedYes = true;
                            }
                        }
                    }

                }

                // Reached when no server was involved, or when the user accepted the fallback
                // after a server failure.
                if (clickedYes)
                {
                    // Authentication runs on a thread-pool task so the UI stays responsive. It
                    // uses the possibly updated profile and the captured credentials.
                    bool connectionSuccess = await Task.Factory.StartNew(() =>
                        AuthUserService.AuthenticateUser(this.profile, usernameCopy, passwordCopy));

                    if (connectionSuccess)
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        // On failure the dialog stays open, so the user can correct the entries
                        // and press OK again.
                        CustomMessageBox.Show(Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogInvalidCredentials, Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogAuthFailed);
                    }
                }
            }
            catch(AXLAPI.AXLException ae)
            {
                // The exception text is appended to the localized failure prefix.
                String message = Sytanex.TORTEDOR.Services.Config.LanguageService.Current.CredentialDialogMessageAuthFailed + ae.Message;
                CustomMessageBox.Show(message);
            }

            this.dialogPanel.Visibility = Visibility.Hidden;
        }

        private static async Task<bool> ApplyConfig()
        {
            // Runs ServerService.SaveConfig on a thread-pool task and passes on its boolean
            // result.
            return await Task.Factory.StartNew(() => ServerService.Instance.SaveConfig());
        }

        private async Task<RequestStatus> DownloadConfigurationForUserAsync(string usernameCopy, string passwordCopy)
        {
            // Wraps the synchronous download in a task so the UI thread is not blocked.
            // btnOk_Click reads LicenseKey, IsServerCompatible, Result and HttpStatusCode from the
            // returned RequestStatus.
            return await Task.Factory.StartNew(() => ServerService.Instance.DownloadConfigurationForUser(this.profile, usernameCopy, passwordCopy));
        }

        /// <summary>
        /// Cancel Button Event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Argument</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reports a cancel to the caller before closing.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Username text change event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Argument</param>
        private void txtUsername_TextChanged(object sender, RoutedEventArgs e)
        {
            // Re-evaluates the OK button on every edit.
            CheckButtonEvent();
        }

        /// <summary>
        /// Password text change event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Argument</param>
        private void txtPassword_TextChanged(object sender, RoutedEventArgs e)
        {
            // Same check as for the username, so editing either field updates the button.
            CheckButtonEvent();
        }

        /// <summary>
        /// For checking the ok button state
        /// </summary>
        private void CheckButtonEvent()
        {
            // Both fields must be non-empty. For example, username "a" with an empty password
            // falls through and disables OK.
            if (!string.IsNullOrEmpty(txtUsername.Text))
            {
                if (!string.IsNullOrEmpty(txtPassword.Password))
                {
                    btnOk.IsEnabled = true;
                    return;
                }
            }
            btnOk.IsEnabled = false;
        }

        /// <summary>
        /// For closing the window/dialog
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Argument</param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a ShowDialog caller gets false.
            this.Close();
        }
        /// <summary>
        /// Hyperlink Click event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Argument</param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Passes this window to the event manager, which raises the request to show the
            // options password dialog.
            EventManager.RaiseShowOptionsPasswordDialog(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Detaches all three static event handlers so that none of them refer to this window
            // after it closes.
            EventManager.ReloadProfileEvent -= ReloadProfileEvent;
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        /// <summary>
        /// Is the dialog reset username and password
        /// </summary>
        private bool reset = false;
    }
}
