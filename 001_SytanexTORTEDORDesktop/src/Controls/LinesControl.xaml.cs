using System.Windows.Controls;
using Sytanex.TORTEDOR.Collections.Lines;
using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// The lines list: the monitored lines; the one selected is the line calls are made from.
    /// </summary>
    public partial class LinesControl : BaseControl
    {
        public LinesControl()
        {
            InitializeComponent();
            DataContext = new RegularLineDataContext();
        }

        public Line SelectedItem
        {
            get { return ((RegularLineDataContext)DataContext).SelectedItem; }
        }

        private void LinesListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateToolbar();
        }
    }
}
