/*
 * Lets the user pick a .phonebook file and exposes the chosen path through Path, which follows
 * both the browse dialog and text typed into the box.
 */
namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
	using System.Windows;
	using System.Windows.Controls;

	using Microsoft.Win32;

	/// <summary>
	/// Interaction logic for SpeedDialRemoteImportControl.xaml
	/// </summary>
	public partial class SpeedDialRemoteImportControl : UserControl
	{

		public SpeedDialRemoteImportControl()
		{
			InitializeComponent();
		}
		public string Path { get; private set; }
		private void BtnBrowse_OnClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog
			                        	{
			                        		DefaultExt = ".phonebook",
			                        		Filter = "Phone Books (.phonebook) | *.phonebook",
			                        	};

			bool? result = dialog.ShowDialog();
			if (result.Value)
			{
				// Path is set directly here as well as through the box.
				this.txtPath.Text = dialog.FileName;
				this.Path = dialog.FileName;
			}
		}

		private void txtPath_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Typed text is trimmed, so surrounding spaces do not reach Path.
			this.Path = this.txtPath.Text.Trim();
		}
	}
}
