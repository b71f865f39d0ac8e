/*
 * Lets the user choose an XML file by browsing or by typing, and exposes the chosen path through
 * Path, which stays in step with the text box.
 */
namespace Sytanex.TORTEDOR.Desktop.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for RemoteConfigurationControl.xaml
    /// </summary>
    public partial class RemoteConfigurationControl : UserControl
    {
        public RemoteConfigurationControl()
        {
            InitializeComponent();
        }

        public string Path { get; private set; }

        private void BtnBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { DefaultExt = ".xml", Filter = "XML documents (.xml)|*.xml" };
            var result = dialog.ShowDialog();

            // Path and the text box change only when the dialog is confirmed, so cancelling keeps
            // the earlier value.
            if (result.Value)
            {
                this.txtPath.Text = dialog.FileName;
                this.Path = dialog.FileName;
            }
        }

        private void txtPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed input is trimmed, so surrounding spaces never reach Path.
            this.Path = this.txtPath.Text.Trim();
        }
    }
}
