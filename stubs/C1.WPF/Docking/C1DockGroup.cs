// Stand-in for the ComponentOne WPF controls: a group of dock panes that docks as one.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    /// <summary>
    /// Holds dock panes and nested groups in Items. The group is placed in its C1DockControl (or
    /// outer group) at the side its Dock names, and lays out its own items inside that area the
    /// same way the dock control does: each at its Dock side, the last visible one filling the rest.
    /// </summary>
    public class C1DockGroup : ItemsControl
    {
        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(C1DockGroup),
            new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged));

        static C1DockGroup()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(C1DockGroup), new FrameworkPropertyMetadata(DockLayoutPanel.Template));
            FocusableProperty.OverrideMetadata(typeof(C1DockGroup), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// The side of the dock control (or outer group) the group is placed at. Default: Left.
        /// </summary>
        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            C1DockControl.NotifyViewChanged(this);
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DockControl.NotifyViewChanged(d);
        }
    }
}
