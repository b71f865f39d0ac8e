using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using Sytanex.TORTEDOR.Collections.Windows;
using Sytanex.TORTEDOR.Desktop.Properties;
using Sytanex.TORTEDOR.ViewModels;
using Sytanex.TORTEDOR.Models.BaseEntities;
using System.Windows.Threading;
using Sytanex.TORTEDOR.Services.Config;




namespace Sytanex.TORTEDOR.Desktop.Windows
{
	/// <summary>
	///     Interaction logic for ChangeLineColorDialog.xaml
	/// </summary>
    public partial class ChangeLineColorDialog : BaseWindow
	{
        public ChangeLineColorDialog(Line selectedLine)
		{
			this.InitializeComponent();
            
			// The starting colour comes from the TextColorMonitor application setting, the line
			// colours from the theme in use.
			var dataContext = new ChangeLineColorDialogDataContext(selectedLine,Settings.Default["TextColorMonitor"].ToString(), Settings.Default["Theme"].ToString());
			// The data context is told when the dialog closes, and it can close the dialog itself
			// through ClosingRequest.
			this.Closed += dataContext.OnPreferencesDialogClosed;
			dataContext.ClosingRequest += (sender, e) => this.Close();
			this.DataContext = dataContext;
            
		}

        protected override void OnContentRendered(EventArgs e)
        {
            // Realigns once rendered, when ActualWidth and ActualHeight reflect the final size.
            AlignWindowToMousePosition();
            base.OnContentRendered(e);
        }
        /// <summary>
        /// Places the window so that its bottom right corner is at the mouse position
        /// </summary>
        void AlignWindowToMousePosition()
        {
            // The mouse position comes in physical pixels and is converted to WPF units. At 150%
            // scaling, pixel (300,150) becomes (200,100).
            Matrix trans = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            { Point mouse; mouse = trans.Transform(GetMousePosition()); this.Left = mouse.X - this.ActualWidth; this.Top = mouse.Y - this.ActualHeight; }
        }
        public System.Windows.Point GetMousePosition()
        {
            var point = System.Windows.Forms.Control.MousePosition;
            return new System.Windows.Point(point.X, point.Y);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AlignWindowToMousePosition();
        }
	}
}
