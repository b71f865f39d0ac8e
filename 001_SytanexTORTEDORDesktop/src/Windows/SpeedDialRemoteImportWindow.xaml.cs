using System.Windows;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Asks for the address of a phone book to import: a URL or a .phonebook file.
    /// </summary>
    public partial class SpeedDialRemoteImportWindow : Window
    {
        public SpeedDialRemoteImportWindow()
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
        }

        /// <summary>
        /// The address entered or browsed to.
        /// </summary>
        public string Path
        {
            get { return importControl.Path; }
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
