// Stand-in for the ComponentOne WPF controls: the dock control that lays out dock panes.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    /// <summary>
    /// Holds dock panes (C1DockTabControl) and groups of panes (C1DockGroup) in Items and places
    /// each one at the side its Dock names, in the order of Items, like a DockPanel: a pane takes
    /// its DockWidth (Left, Right) or DockHeight (Top, Bottom), a group the size its own items
    /// need, and the last visible item fills what is left. Raises ViewChanged when the layout
    /// changes.
    /// </summary>
    public class C1DockControl : ItemsControl
    {
        private bool _raisingViewChanged;

        static C1DockControl()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(C1DockControl), new FrameworkPropertyMetadata(DockLayoutPanel.Template));
            FocusableProperty.OverrideMetadata(typeof(C1DockControl), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Raised after an item is added, removed or moved anywhere in the dock tree (also inside
        /// groups and panes), and after the Dock, DockWidth or DockHeight of a pane or group in
        /// the tree changes.
        /// </summary>
        public event EventHandler ViewChanged;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            OnViewChanged();
        }

        /// <summary>
        /// Raises ViewChanged on the dock control that holds the element, directly or through
        /// groups and panes; an element outside any dock control raises nothing.
        /// </summary>
        internal static void NotifyViewChanged(DependencyObject element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (current is C1DockControl dockControl)
                {
                    dockControl.OnViewChanged();
                    return;
                }
                current = LogicalTreeHelper.GetParent(current);
            }
        }

        private void OnViewChanged()
        {
            // A handler that changes the layout again does not raise the event again from inside.
            if (_raisingViewChanged)
            {
                return;
            }
            _raisingViewChanged = true;
            try
            {
                ViewChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                _raisingViewChanged = false;
            }
        }
    }
}
