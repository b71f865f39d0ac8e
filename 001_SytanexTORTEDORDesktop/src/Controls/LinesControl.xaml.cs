/*
 * Shows the monitored lines and turns the operator's toolbar commands into requests on the shared
 * EventManager, which opens the matching window. Every command reads the line through
 * SelectedItem, which reads it from the RegularLineDataContext created here. Changing the
 * selection re-evaluates the toolbar.
 */
using System.Windows;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Collections.Lines;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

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
            // SelectedItem casts DataContext back to this type, so giving the control any other
            // DataContext makes every command throw.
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

        /// <summary>The selected line gets the label the operator types; the profile keeps it.</summary>
        private void EditLabelClick(object sender, RoutedEventArgs e)
        {
            var line = SelectedItem;
            if (line == null)
                return;
            // The window's answer is read right after the raise, so it comes back in this same
            // argument; cancelling leaves DialogResult false and the label unchanged.
            var lineLabel = new LineLabelWindowEventArg { LineLabel = line.Label };
            EventManager.RaiseLineLabelWindow(lineLabel);
            if (!lineLabel.DialogResult)
                return;
            line.Label = lineLabel.LineLabel;
            // The profile is saved before the rows are refreshed, so the list shows the label that
            // was stored.
            EventManager.SaveProfileLines();
            LinesListBox.Items.Refresh();
        }

        private void ChangeColorClick(object sender, RoutedEventArgs e)
        {
            if (SelectedItem != null)
                EventManager.RaiseChangeLineColorPopupWindow(SelectedItem);
        }

        private void SendTextClick(object sender, RoutedEventArgs e)
        {
            if (SelectedItem != null)
                EventManager.ShowSendTextWindow(SelectedItem.MAC, SelectedItem.Label);
        }
    }
}
