/*
 * Edits a profile's Exchange connection settings. Load copies the profile's settings, or a new
 * empty object, into the text boxes and version combo, and the change handlers write later edits
 * back into that object. Save copies the URL box and the validation flag into it and attaches it
 * to the profile it is given. The Discover and Validate buttons check that the fields are not
 * empty and then call StatusService, either to fill in the URL or to test a connection whose
 * outcome becomes the saved flag. Load must run before any change handler fires, because the
 * handlers write into _exchangeUserInformation, which is null until Load sets it.
 */
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.Logging;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for ExchangeOptionsControl.xaml
    /// </summary>
    public partial class ExchangeOptionsControl : BaseControl
    {
        public static ComboBox ComboDevices;
        #region Properties
        /// <summary>
        /// The settings being edited. Load sets it, the email, password and version handlers update
        /// it on each edit, and Save adds the URL and flag before giving it to the profile.
        /// </summary>
        private ExchangeUserInformation _exchangeUserInformation;

        private bool _successFullValidated;
        /// <summary>
        /// Only Load and a Validate click set this flag. Later edits to the URL, email or password
        /// leave it unchanged, so Save stores the result of the last validation run.
        /// </summary>
        private bool SuccessfullValidated
        {
            get { return _successFullValidated; }
            set { _successFullValidated = value; }
        }
        #endregion

        #region Constructors
        public ExchangeOptionsControl()
        {
            InitializeComponent();
            txtUrl.Focus();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Reads the profile's current font size and weight, then subscribes so later changes are
        /// applied while the control stays loaded.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = Services.Config.ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = Sytanex.TORTEDOR.Services.Config.ProfileConfigurationService.Current.Profile.IsBoldFont
                ? FontWeights.Bold
                : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManagerChangeFontWeightEvent;
        }
        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }
        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            // Loaded subscribes again and re-reads the profile's font.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManagerChangeFontWeightEvent;
        }
        /// <summary>
        /// Load the screen
        /// </summary>
        /// <param name="profile"></param>
        public void Load(Profile profile)
        {
            // A second Load (a downloaded configuration) lists the versions anew.
            comboVersions.Items.Clear();
            // Each ExchangeVersion value is added as an item, so every item can be cast back to
            // ExchangeVersion in the handlers and buttons below.
            foreach (var e in Enum.GetValues(typeof(ExchangeVersion)))
            {
                comboVersions.Items.Add(e);
            }

            // A profile without Exchange settings gets a fresh object, so the fields load as their
            // defaults instead of failing on null.
            _exchangeUserInformation = profile.Exchange ?? new ExchangeUserInformation();

            txtEmailAddress.Text = _exchangeUserInformation.EmailAddress;
            // The stored Url wins when it is non-empty; otherwise the AutodiscoverUrl text is
            // shown, or "" if that is null. Save later writes the box to Url, so an Url of "" with
            // an AutodiscoverUrl set is saved as that autodiscover text.
            txtUrl.Text = !string.IsNullOrEmpty(_exchangeUserInformation.Url) ? _exchangeUserInformation.Url :
               (_exchangeUserInformation.AutodiscoverUrl == null ? "" : _exchangeUserInformation.AutodiscoverUrl.ToString());
            txtPassword.Password = _exchangeUserInformation.Password == null ? "" : _exchangeUserInformation.Password.ToString(CultureInfo.InvariantCulture);
            // The version is matched by its name. If no item's name matches, nothing is selected
            // and the combo stays empty.
            foreach (var e in comboVersions.Items)
            {
                if (e.ToString() == _exchangeUserInformation.Version.ToString())
                {
                    comboVersions.SelectedItem = e;
                }
            }
            // Restores the stored flag, so saving without a new validation keeps the previous
            // outcome.
            SuccessfullValidated = _exchangeUserInformation.IsSuccessfullValidated;
        }
        private void EventManagerChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {

            FontWeight = args.IsBold
                ? System.Windows.FontWeights.Bold
                : System.Windows.FontWeights.Normal;

        }
        private void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            _exchangeUserInformation.EmailAddress = txtEmailAddress.Text.Trim();
        }
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Trimming means leading and trailing spaces in a password are never stored.
            _exchangeUserInformation.Password = txtPassword.Password.Trim();
        }

        private void comboVersions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast holds because Load fills the combo only with ExchangeVersion values; a
            // second Load's Items.Clear clears the selection, which leaves the version as it is.
            if (comboVersions.SelectedItem == null)
                return;
            _exchangeUserInformation.Version = (ExchangeVersion)comboVersions.SelectedItem;
        }
        #endregion

        #region Button Event Handlers
        /// <summary>
        /// Discover Url
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDiscover_Click(object sender, RoutedEventArgs e)
        {
            var emailAddress = txtEmailAddress.Text.Trim();
            // Email is checked before password, and the first empty field stops the click with its
            // own warning.
            if (string.IsNullOrEmpty(emailAddress))
            {
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlDiscoverEmptyEmail, LanguageService.Current.ExchangeOptionsControlDiscoverWarning);
                return;
            }
            var password = txtPassword.Password.Trim();
            if (string.IsNullOrEmpty(password))
            {
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlDiscoverEmptyPassword, LanguageService.Current.ExchangeOptionsControlDiscoverWarning);
                return;
            }
            var version = (ExchangeVersion)comboVersions.SelectedItem;
            try
            {
                // On success the discovered URL replaces the box's text. It reaches
                // _exchangeUserInformation only on Save, since the URL box has no change handler.
                txtUrl.Text = StatusService.DiscoverActiveServer(version, emailAddress, password);
            }
            catch (Exception ex)
            {
                // Any exception leaves the URL box as it was; the error is logged and a generic
                // "server not found" message is shown.
                Logger.Log(GetType().Name, Logger.LEVEL.ERROR, ex);
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlDiscoverUnableToFindServer, LanguageService.Current.ExchangeOptionsControlDiscoverError);
            }
        }
        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            // The fields are checked in order URL, email, password, and only the first empty one
            // is reported.
            var url = txtUrl.Text.Trim();
            if (string.IsNullOrEmpty(url))
            {
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlValidateEmptyUrl, LanguageService.Current.ExchangeOptionsControlDiscoverWarning);
                return;
            }
            var emailAddress = txtEmailAddress.Text.Trim();
            if (string.IsNullOrEmpty(emailAddress))
            {
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlValidateEmptyEmail, LanguageService.Current.ExchangeOptionsControlDiscoverWarning);
                return;
            }
            var password = txtPassword.Password.Trim();
            if (string.IsNullOrEmpty(password))
            {
                EventManager.ShowCustomErrorMessage(LanguageService.Current.ExchangeOptionsControlValidateEmptyPassword, LanguageService.Current.ExchangeOptionsControlDiscoverWarning);
                return;
            }
            var version = (ExchangeVersion)comboVersions.SelectedItem;
            // A failed connection is returned as false, not thrown. The flag is replaced either
            // way and the result is shown as an info message.
            var successfull = StatusService.TryToConnect(version, emailAddress, password, url);
            SuccessfullValidated = successfull;
            EventManager.ShowCustomErrorMessage(successfull ? LanguageService.Current.ExchangeOptionsControlValidateSucceeded : LanguageService.Current.ExchangeOptionsControlValidateFailed, LanguageService.Current.ExchangeOptionsControlDiscoverInfo);
        }
        #endregion

        /// <summary>
        /// Returns the same profile it was given after attaching the settings. The URL is read from
        /// the box here because nothing else copies it.
        /// </summary>
        public Profile Save(Profile p)
        {
            _exchangeUserInformation.Url = txtUrl.Text.Trim();
            _exchangeUserInformation.IsSuccessfullValidated = SuccessfullValidated;
            p.Exchange = _exchangeUserInformation;
            return p;
        }
    }
}
