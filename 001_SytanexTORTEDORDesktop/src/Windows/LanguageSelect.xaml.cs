using System.Windows;
using Sytanex.TORTEDOR.Desktop.Properties;
using Sytanex.TORTEDOR.Services.Config;



namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for LanguageSelect.xaml
    /// </summary>
    public partial class LanguageSelect : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageSelect"/> class.
        /// </summary>
        public LanguageSelect()
        {
            InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
        }

        /// <summary>
        /// Buttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes the window opened with ShowDialog and makes it return
            // true; the caller then reads GetSelectedLanguage.
            this.DialogResult = true;
        }

        /// <summary>
        /// Gets the selected language.
        /// </summary>
        /// <returns></returns>
        public string GetSelectedLanguage()
        {
            // Read after the dialog closes; the value comes straight from the language control.
            return this.ucLanguageControl.SelectedLanguage;
        }
    }
}
