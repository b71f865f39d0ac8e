// Stand-in for the ComponentOne WPF controls: a dock pane, a tab control placed at a side.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.Docking
{
    /// <summary>
    /// A dock pane: a tab control holding C1DockTabItems, placed by its C1DockControl or C1DockGroup
    /// at the side its Dock names, DockWidth wide (Left, Right) or DockHeight high (Top, Bottom).
    /// Its template (Themes/Generic.xaml) has the tab strip "HeaderPanel" and the content area
    /// "ContentPanel", which the pane hides for ShowSingleTab and for the Sliding mode.
    /// </summary>
    [TemplatePart(Name = HeaderPanelPartName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ContentPanelPartName, Type = typeof(FrameworkElement))]
    public class C1DockTabControl : TabControl
    {
        private const string HeaderPanelPartName = "HeaderPanel";
        private const string ContentPanelPartName = "ContentPanel";

        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged));

        public static readonly DependencyProperty DockModeProperty = DependencyProperty.Register(
            nameof(DockMode), typeof(DockMode), typeof(C1DockTabControl),
            new FrameworkPropertyMetadata(DockMode.Docked, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnLayoutPropertyChanged));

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
        private FrameworkElement _contentPanel;
        private bool _slidOut;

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
        /// Docked (always at full size) or Sliding (shrunk to the tab strip until the mouse or the
        /// keyboard focus comes in). Default: Docked.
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
        /// such a pane shows only the tab's content. A sliding pane always shows its strip, since
        /// that is what stays of it when it is slid in. Default: true.
        /// </summary>
        public bool ShowSingleTab
        {
            get { return (bool)GetValue(ShowSingleTabProperty); }
            set { SetValue(ShowSingleTabProperty, value); }
        }

        /// <summary>
        /// True while a sliding pane is slid in: the layout then gives it only its tab strip.
        /// </summary>
        internal bool IsSlidIn
        {
            get { return DockMode == DockMode.Sliding && !_slidOut; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _headerPanel = GetTemplateChild(HeaderPanelPartName) as FrameworkElement;
            _contentPanel = GetTemplateChild(ContentPanelPartName) as FrameworkElement;
            UpdateParts();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateParts();
            C1DockControl.NotifyViewChanged(this);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateSlide();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateSlide();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            UpdateSlide();
        }

        private static bool IsValidDockSize(object value)
        {
            double size = (double)value;
            return !double.IsNaN(size) && !double.IsInfinity(size) && size >= 0;
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DockTabControl pane = (C1DockTabControl)d;
            if (e.Property == DockModeProperty)
            {
                pane.UpdateSlide();
                pane.UpdateParts();
            }
            C1DockControl.NotifyViewChanged(pane);
        }

        private static void OnShowSingleTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1DockTabControl)d).UpdateParts();
        }

        /// <summary>
        /// Slides a sliding pane out while the mouse is over it or the keyboard focus is in it,
        /// and back in otherwise.
        /// </summary>
        private void UpdateSlide()
        {
            bool slidOut = DockMode == DockMode.Sliding && (IsMouseOver || IsKeyboardFocusWithin);
            if (slidOut == _slidOut)
            {
                return;
            }
            _slidOut = slidOut;
            UpdateParts();
            // The panel of the dock control or group gives a slid-in pane only its tab strip.
            if (VisualTreeHelper.GetParent(this) is UIElement panel)
            {
                panel.InvalidateMeasure();
            }
        }

        private void UpdateParts()
        {
            if (_headerPanel != null)
            {
                bool hideHeader = !ShowSingleTab && Items.Count <= 1 && DockMode != DockMode.Sliding;
                _headerPanel.Visibility = hideHeader ? Visibility.Collapsed : Visibility.Visible;
            }
            if (_contentPanel != null)
            {
                _contentPanel.Visibility = IsSlidIn ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
