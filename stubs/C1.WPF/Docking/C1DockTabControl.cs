// Stand-in for the ComponentOne WPF controls: a dock pane, a tab control placed at a side.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    /// <summary>
    /// A dock pane: a tab control holding C1DockTabItems, placed by its C1DockControl or C1DockGroup
    /// at the side its Dock names, DockWidth wide (Left, Right) or DockHeight high (Top, Bottom).
    /// Its template (Themes/Generic.xaml) has the tab strip "HeaderPanel" and the content area
    /// "ContentPanel"; the tab strip is hidden for ShowSingleTab.
    /// </summary>
    [TemplatePart(Name = HeaderPanelPartName, Type = typeof(FrameworkElement))]
    public class C1DockTabControl : TabControl
    {
        private const string HeaderPanelPartName = "HeaderPanel";

        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged));

        public static readonly DependencyProperty DockModeProperty = DependencyProperty.Register(
            nameof(DockMode), typeof(DockMode), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(DockMode.Docked));

        public static readonly DependencyProperty DockWidthProperty = DependencyProperty.Register(
            nameof(DockWidth), typeof(double), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged),
            IsValidDockSize);

        public static readonly DependencyProperty DockHeightProperty = DependencyProperty.Register(
            nameof(DockHeight), typeof(double), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged),
            IsValidDockSize);

        public static readonly DependencyProperty ShowSingleTabProperty = DependencyProperty.Register(
            nameof(ShowSingleTab), typeof(bool), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(true, OnShowSingleTabChanged));

        private FrameworkElement _headerPanel;

        static C1DockTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DockTabControl), new FrameworkPropertyMetadata(typeof(C1DockTabControl)));
        }

        /// <summary>
        /// The side of the dock control (or group) the pane is placed at. Default: Left.
        /// </summary>
        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        /// <summary>
        /// How the pane is shown at its side (the program keeps and restores it). Default: Docked.
        /// </summary>
        public DockMode DockMode
        {
            get { return (DockMode)GetValue(DockModeProperty); }
            set { SetValue(DockModeProperty, value); }
        }

        /// <summary>
        /// The width the pane takes when docked Left or Right. Default: 200.
        /// </summary>
        public double DockWidth
        {
            get { return (double)GetValue(DockWidthProperty); }
            set { SetValue(DockWidthProperty, value); }
        }

        /// <summary>
        /// The height the pane takes when docked Top or Bottom. Default: 200.
        /// </summary>
        public double DockHeight
        {
            get { return (double)GetValue(DockHeightProperty); }
            set { SetValue(DockHeightProperty, value); }
        }

        /// <summary>
        /// Whether the tab strip is shown when the pane holds a single tab (or none); when false,
        /// such a pane shows only the tab's content. Default: true.
        /// </summary>
        public bool ShowSingleTab
        {
            get { return (bool)GetValue(ShowSingleTabProperty); }
            set { SetValue(ShowSingleTabProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _headerPanel = GetTemplateChild(HeaderPanelPartName) as FrameworkElement;
            UpdateParts();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateParts();
            C1DockControl.NotifyViewChanged(this);
        }

        private static bool IsValidDockSize(object value)
        {
            double size = (double)value;
            return !double.IsNaN(size) && !double.IsInfinity(size) && size >= 0;
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DockControl.NotifyViewChanged((C1DockTabControl)d);
        }

        private static void OnShowSingleTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1DockTabControl)d).UpdateParts();
        }

        private void UpdateParts()
        {
            if (_headerPanel != null)
            {
                bool hideHeader = !ShowSingleTab && Items.Count <= 1;
                _headerPanel.Visibility = hideHeader ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
