using System;
using System.Windows;
using Sytanex.TORTEDOR.Desktop.Properties;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for RemoteConfigurationWindow
    /// </summary>
    public partial class RemoteConfigurationWindow : System.Windows.Window
    {
        #region public properties

        #region IsSkip

        /// <summary>
        /// Set only by the Skip button.
        /// </summary>
        private bool isSkip;

        /// <summary>
        /// Gets a value indicating whether this instance is skip.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is skip; otherwise, <c>false</c>.
        /// </value>
        public bool IsSkip
        {
            get { return this.isSkip; }
            private set { this.isSkip = value; }
        }

        #endregion

        #region Path
        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path
        {
            // Read from the control each time it is used, so it reflects the current text.
            get { return ctrlRemoteConfig.Path; }
        }
        #endregion
        #endregion

        #region Hanlers

        /// <summary>
        /// Handles the OnClick event of the BtnSkip control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnSkip_OnClick(object sender, RoutedEventArgs e)
        {
            // Skip and a successful import both close with DialogResult true, so the caller checks
            // IsSkip to tell them apart.
            IsSkip = true;
            DialogResult = true;
        }

        /// <summary>
        /// Handles the OnClick event of the btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnOK_OnClick(object sender, RoutedEventArgs e)
        {
            // On failure the window stays open, so the user can correct the address and try again.
            if (!ProfileConfigurationService.Current.LoadProfileByUrl(Path))
            {
                CustomMessageBox.Show(LanguageService.Current.AppWindowRemoteConfigErrorMessage,
                                  LanguageService.Current.AppWindowRemoteConfigErrorMessageTitle);
                Logger.Log("Error importing configuration from url", Logger.LEVEL.ERROR);
                return;
            }

            // The success message appears before the window closes.
            CustomMessageBox.Show(LanguageService.Current.AppWindowCutomWindowProfileImportSuccesful);
            DialogResult = true;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteConfigurationWindow"/> class.
        /// </summary>
        public RemoteConfigurationWindow()
        {
            this.InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
        }
        #endregion

        #region Changed Event

        /// <summary>
        /// Handles the TextChanged event of the ctrlRemoteConfig control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
        private void ctrlRemoteConfig_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // OK is enabled only while the address box has text. Whitespace alone still enables
            // it.
            btnOK.IsEnabled = !String.IsNullOrEmpty(ctrlRemoteConfig.txtPath.Text);
        }

        /// <summary>
        /// Handles the Click event of the btnTortedor2Import control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnTortedor2Import_Click(object sender, RoutedEventArgs e)
        {
            string obsoleteConfigFile;
            // Opens in the program data folder with the older profile file name preselected.
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = "XML documents (.xml)|*.xml",
                InitialDirectory = ProfileConfigurationService.ProgramDataFolder,
                FileName = ProfileConfigurationService.ObsoleteProfileFileName,
            };

            // Cancelling returns false and leaves the window open without loading anything.
            var showDialog = dlg.ShowDialog();
            if (showDialog.Value)
            {
                obsoleteConfigFile = dlg.FileName;
            }
            else
            {
                return;
            }

            // Unlike the address import, a successful file import closes the window without a
            // message.
            if (!ProfileConfigurationService.Current.LoadProfile(obsoleteConfigFile))
            {
                CustomMessageBox.Show(LanguageService.Current.AppWindowRemoteConfigErrorMessage,
                                  LanguageService.Current.AppWindowRemoteConfigErrorMessageTitle);
                Logger.Log("Error importing configuration from url", Logger.LEVEL.ERROR);
                return;
            }
            DialogResult = true;
        }
        #endregion

    }
}
