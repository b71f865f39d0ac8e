/*
 * Lets the user enter a configuration password twice and, once both entries are non-empty and
 * equal, keeps it in ConfigPassword. Save copies that value into a profile. A null ConfigPassword
 * leaves the profile's password unchanged. While loaded, the control follows the profile's font
 * size and weight and listens to EventManager events for later changes. It unsubscribes from those
 * events when unloaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.EventsArgs.Events;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class SettingsControl
    {
        /// <summary>
        /// Holds the password accepted by btnSave_Click. Null means no password has been accepted
        /// yet.
        /// </summary>
        private string config { get; set; }

        public string ConfigPassword
        {
            get
            {
                return config;
            }

            set
            {
                config = value;
            }
        }

        public SettingsControl()
        {
            InitializeComponent();

            // Starting at null means Save changes nothing until a valid entry is accepted.
            ConfigPassword = null;
            txtPswd.Focus();
            // The status label starts as empty black text.
            if (label1 != null)
            {
                label1.Content = "";
                label1.Foreground = new SolidColorBrush(Colors.Black);
            }
           
        }

        #region Private methods


        /// <summary>
        /// The base control loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void BaseControlLoaded(object sender, RoutedEventArgs e)
        {
            // Under the designer the profile is not read and no handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // EventManager's events are shared, so each handler added here is removed in
            // BaseControlUnloaded. Without that, every Loaded would add another handler.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont
                        ? FontWeights.Bold
                        : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }     

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            FontWeight = args.IsBold
                            ? FontWeights.Bold
                            : FontWeights.Normal;
        }

        /// <summary>
        /// The base control unloaded: Loaded subscribes again and re-reads the profile's font.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void BaseControlUnloaded(object sender, RoutedEventArgs e)
        {
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        #endregion

        /// <summary>
        /// The btn save_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (txtPswdNew != null)
            {
                if (txtPswd != null)
                { 
                    // Both boxes must be non-empty. Otherwise a red error is shown and
                    // ConfigPassword keeps its earlier value.
                    if (txtPswd.Password == string.Empty || txtPswdNew.Password == string.Empty) 
                    {
                        label1.Content = LanguageService.Current.SettingsControlContentNullPassword;
                        label1.Foreground = new SolidColorBrush(Colors.Red);
                        return;
                    }
                }
            }

            if (txtPswdNew != null)
            { 
                if (txtPswd != null)
                { 
                    // If the two entries differ, a red message is shown and nothing is stored.
                    if (txtPswd.Password != txtPswdNew.Password)
                    {
                        label1.Content = LanguageService.Current.SettingsControlContentPasswordsNotMatch;
                        label1.Foreground = new SolidColorBrush(Colors.Red);
                        return;
                    }
                }
            }
            
            if(txtPswd != null)
            { 
                // The two entries are equal at this point, so storing txtPswd's value is the same
                // as storing the new one.
                ConfigPassword = txtPswd.Password;
            }

            // Green text confirms that the password was accepted.
            label1.Content = LanguageService.Current.SettingsControlContentPasswordsMatch;
            label1.Foreground = new SolidColorBrush(Colors.DarkGreen);
        }

        #region Public methods

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="profile">
        /// The profile.
        /// </param>
        /// <returns>
        /// The <see cref="Profile"/>.
        /// </returns>
        public Profile Save(Profile profile)
        {
            // The profile changes only after a password has been accepted. The same instance is
            // returned either way, and a null profile comes back as null.
            if (ConfigPassword != null)
            {
                if (profile != null) 
                { 
                  profile.ConfigPassword = ConfigPassword;
                }
            }
            return profile;
        }


        #endregion

     
    }
}
