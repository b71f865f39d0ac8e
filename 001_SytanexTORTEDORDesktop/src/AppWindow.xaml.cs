/*
 * Main desktop window whose constructor subscribes the window to application-wide events, loads
 * and applies the user profile, builds the XAML tree and then applies title, icon, background,
 * call history and theme. Most handlers come from the static EventManager, the license service and
 * several data contexts whose dial-pad events all lead to ShowTransferWindow. Profile loading must
 * come before InitializeComponent, and every step that touches named elements such as StatusBar
 * must come after it. Dependency properties registered here expose theme, license,
 * toolbar-alignment and menu-placement state to bindings.
 */
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.Services.Operator.CallQueueStatus;
using C1.WPF.Docking;
using Sytanex.TORTEDOR.Collections.Calls;
using Sytanex.TORTEDOR.Collections.Directory;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Collections.StatusBar;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Services.Themes;
using Sytanex.Logging;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using MenuItem = System.Windows.Controls.MenuItem;
using TextBox = System.Windows.Controls.TextBox;
using Dock = C1.WPF.Dock;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;
using Sytanex.TORTEDOR.Services.Note;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Services.ShortcutKeys;
using GridViewColumnInfo = Sytanex.TORTEDOR.Models.Entities.GridViewColumnInfo;

namespace Sytanex.TORTEDOR.Desktop
{
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        #region Constants

        private const int minWidth = 1000;
        private const int minHeight = 500;
        private const int defaultWidth = 1000;
        private const int defaultHeight = 800;
        private readonly IntPtr windowHandle;

        #endregion Constants

        #region Variables

        /// <summary>
        /// Starts empty and is replaced in the constructor by the call history loaded from
        /// application configuration, so any code holding the first instance keeps a different
        /// collection.
        /// </summary>
        public ObservableCollection<string> NumList = new ObservableCollection<string>();
        private ImageSource _timerImage;

        private CallAnswerWindow callAnswerWindow;
        private Sytanex.TORTEDOR.EventsArgs.Events.DirectorySourceChangedEventArg _sourceChangedEventArgs;
        private Profile _profile;

        private JTAPIProcessor _java;
        private DiagnosticsWindow diagnosticsWindow = null;
        private DialPadWindow dialPadWindow = null;
        public static bool MinOf1MonitoredLine = false;
        /// <summary>
        /// Written only by the ConfigurationChangedEvent handler, which copies the event's
        /// IsChanged flag.
        /// </summary>
        private bool _hasConfigurationChanged;
        private double _oldZoom = -1;
        private string _title;
        private Line _selectedLine;
        /// <summary>
        /// Static, so each constructed window reassigns it by reflection as a non-public static
        /// field of SystemParameters; it is null when no such field exists.
        /// </summary>
        private static FieldInfo _menuDropAlignmentField;
        private bool _ignoreJtapiStartEvent = false;
        /// <summary>
        /// Both themes begin as the same resource value, so a comparison of current and last theme
        /// finds no change until one of them is assigned.
        /// </summary>
        private string _currentTheme = Sytanex.TORTEDOR.Resources.Resource.LiteOrange;
        private string _lastTheme = Sytanex.TORTEDOR.Resources.Resource.LiteOrange;
        private bool _IsLicenseRevoked;
        private Dock _toolBarDock = Dock.Bottom;
        private DockMode _sideBarDockMode;
        private Dock _linesDock;
        private DockMode _linesDockMode;
        private Dock _speedDialDock;
        private DockMode _speedDialDockMode;
        private Dock _parkedCallsDock;
        private DockMode _parkedCallsDockMode;
        private Dock _directoryDock;
        private DockMode _directoryDockMode;
        /// <summary>
        /// Static, so its value is shared by every AppWindow instance rather than kept per window.
        /// </summary>
        private static bool _jtapiEventObtained;
        private string _browserURL;
        private bool _isBrowserVisible;
        private bool _browserIsEnabled;
        private bool _isParkedCallOnDock;
        private bool _isCallOnDock;
        private bool _isSpeedDialOnDock;
        private bool _isDirectCallOnDock;
        private bool _isDirectoryOnDock;
        private bool _isLineOnDock;
        private int _keystrokesCounter;
        private DateTime _loadTime;
        private string _statusText;
        private string _lastDialedNumber;
        private string _searchText;
        private string _topLabel;
        private bool _speedDialReset;
        private bool _isLoaded;
        private bool _isClosing;
        private bool _isRestarting;
        private bool _isDialPadOpen;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Variables

        #region Public members

        /// <summary>
        /// Subscriptions are made first, so events raised while the profile and directory service
        /// initialise can already reach this window.
        /// </summary>
        public AppWindow()
        {
            windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            _loadTime = DateTime.Now;
            // Subscribe to the Event.
            AxlService.ExceptionEventHandler += ExceptionEventHandler;
            CallQueueStatusService.ExceptionEventHandler += ExceptionEventHandler;

            // These events are attached through the EventManager type rather than an instance, so
            // the subscriptions belong to one shared source used across the application.
            EventManager.PopulateDialBoxEvent += PopulateDialBoxEvent;
            // Lambda handlers ignore their sender and arguments and only forward to a single
            // method or field.
            EventManager.ClearDialBoxEvent += (sender, args) => ClearDialBox();
            EventManager.UpdateStatusEvent += UpdateStatusEvent;
            EventManager.ConfigurationChangedEvent += (sender, arg) => _hasConfigurationChanged = arg.IsChanged;
            EventManager.JavaStartEvent += Start;
            EventManager.JavaReadyEvent += JavaReady;
            EventManager.JavaProviderInServiceEvent += ProviderReady;
            EventManager.ParkRegDoneEvent += ParkRegDone;

            EventManager.LineRingingEvent += LineRingingEvent;
            EventManager.RemoveDirectCallEvent += RemoveDirectCallEvent;
            EventManager.StartDirectCallEvent += StartDirectCallEvent;
            EventManager.ShowSendTextWindowEvent += ShowSendTextWindowEvent;
            EventManager.CustomErrorMessage += CustomErrorMessage;
            EventManager.LineLabelWindowEvent += LineLabelWindowEvent;
            EventManager.NotePopupWindowEvent += NotePopupWindowEvent;
            EventManager.NotesListPopWindowEvent += NotesListPopWindowEvent;
            EventManager.ChangeLineColorPopupWindowEvent += ChangeLineColorPopupWindowEvent;
            // The dial-pad window can be requested from the EventManager and from four data
            // contexts below, and each request opens ShowTransferWindow.
            EventManager.DialPadWindow += ShowTransferWindow;
            EventManager.ChangeFontSizeEvent += ChangeFontEvent;
            EventManager.ChangeThemeEvent += OnChangeThemeEvent;
            EventManager.ChangeFontWeightEvent += ChangeFontWeightEvent;
            EventManager.AxlConnectionFailedEvent += AxlConnectionFailedEvent;
            EventManager.ActivateMainWindowEvent += ActivateMainWindowEvent;
            EventManager.ActiveLineDetectedEvent += ActiveLineDetectedEvent;
            EventManager.StatusBarStatusChangedEventHandler += StatusBarStatusChangedEventHandler;
            EventManager.JtapiConnectionLost += JtapiConnectionLostEventHandler;
            EventManager.DeviceSubscribeFailedEvent += (sender, args) => OnDeviceSubscribeFailed();
            EventManager.JavaCrashEvent += (sender, args) => OnJavaCrash();
            EventManager.RefreshDirectoryDone += RefreshDirectoryDoneEvent;
            DirectCallDataContext.DialPadWindow += ShowTransferWindow;
            SpeedDialDataContext.DialPadWindow += ShowTransferWindow;
            DirectoryEntityDataContext.DialPadWindow += ShowTransferWindow;
            SearchAllSpeedDialDataContext.DialPadWindow += ShowTransferWindow;
            EventManager.OpenDebugDialogWindow += ShowDebugModeWindow;
            EventManager.OpenShorcutKeysDialog += OpenShorcutKeysDialog;
            // License events come from the LicenseService.Current instance rather than from
            // EventManager.
            LicenseService.Current.SupportExpirationEventHandler += SupportExpirationEventHandler;
            LicenseService.Current.LicenseRevokedEventHandler += LicenseRevokedEventHandler;
            LicenseService.Current.LicenseExpiredEventHandler += LicenseExpiredEventHandler;
            LicenseService.Current.LicenseErrorEventHandler += LicenseErrorEventHandler;
            EventManager.ShowOptionsPasswordDialogEvent += ShowOptionsPasswordDialogEvent;

            #region Login Android
            EventManager.ReloadProfileEvent += ReloadProfileEvent;
            #endregion

            // update event handling
            EventManager.UpdateAvailableEvent += UpdateInfoEventHandler;
            EventManager.CloseAllWindowsEvent += CloseAllWindowsEvent;
            EventManager.RestartConsoleEvent += RestartConsoleEvent;
            // Notes are initialised before the profile is created and applied.
            NotesService.Init();
            // Obtains the shared processor instance instead of creating a new one.
            _java = Sytanex.TORTEDOR.JavaProxy.JTAPIProcessor.Instance;
            _menuDropAlignmentField = typeof(SystemParameters).GetField(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(62985), BindingFlags.NonPublic | BindingFlags.Static);
            // A profile is created first and then applied; when applying fails, application
            // shutdown is requested.
            CreateProfile();
            if (!TryApplyProfile())
            {
                Application.Current.Shutdown();
            }
            // Keeps a snapshot of the profile that was just applied; the Profile property further
            // down reads the service's current value each time instead.
            _profile = ProfileConfigurationService.Current.Profile;
            EventManager.InitDirectoryService();
            // Any ApplicationCommands.Close executed within this window, such as from a menu or
            // key binding, closes it.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => { Close(); }));
            Logger.Log(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63022));
            GenericHelper.LogMachineInfo();
            Sytanex.TORTEDOR.Services.FieldMappings.FieldMappingService.GetMappingsList();
            // Named elements such as StatusBar and the lines, calls and parked-call controls are
            // null until this runs, so everything below that touches them must stay after it.
            InitializeComponent();
            // Runs directly after InitializeComponent so that it works on the freshly built
            // element tree.
            SafeInitializeComponent();

            // High-quality scaling applies to bitmaps drawn inside this window and is inherited by
            // its descendants.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
            EventManager.InitFont();
            NumList = ApplicationConfigurationService.Current.LoadCallHistory();

            Icon = GenericHelper.GetWinIcon();
            Title = ApplicationConfigurationService.Current.AppTitle;
            // A direct cast, so a DataContext of another type throws InvalidCastException, and a
            // null DataContext fails on the next line.
            StatusBarDataContext sbdc = (StatusBarDataContext)StatusBar.DataContext;
            sbdc.StatusText = LanguageService.Current.AppWindowMainMenuInitiallizing;
            ImageBrush b = new ImageBrush();
            // An empty or null path keeps the XAML background; otherwise the path is read as a
            // relative or absolute URI and becomes an image brush.
            var path = ApplicationConfigurationService.Current.WinBackground;
            if (!string.IsNullOrEmpty(path))
            {
                b.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                this.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.VerticalContentAlignment = VerticalAlignment.Stretch;
                this.Background = b;
            }

            // Static, so the most recently constructed AppWindow is the one other code reaches
            // through this property.
            MainWindow = this;
            ShortcutKeyManager.Current();
            TTLNoteService.Current();
            // The theme is first stored in the dependency property and then read back to update
            // ThemeService, so both hold the same value.
            CurrentTheme = A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(58864);
            ThemeService.Instance.CurrentTheme = CurrentTheme;
            IsSupportExpired = LicenseService.SupportExpired;
            // Runs last, once docking controls exist from InitializeComponent.
            SetFocusOnDock();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Plain wrapper around _speedDialReset with no change notification.
        /// </summary>
        private bool speedDialReset
        {
            get { return _speedDialReset; }
            set { _speedDialReset = value; }
        }

        /// <summary>
        /// Registered without a default value, so reading it before assignment calls ToString on
        /// null and throws; the constructor assigns it before reading it.
        /// </summary>
        public string CurrentTheme
        {
            get
            {
                return GetValue(CurrentThemeProperty).ToString();
            }
            set
            {
                SetValue(CurrentThemeProperty, value);
            }
        }

        /// <summary>
        /// Registrations below give no metadata, so bindings start from the type defaults: null for
        /// the string, false for the bools and the first enum value for alignments.
        /// </summary>
        public static readonly DependencyProperty CurrentThemeProperty = DependencyProperty.Register(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63160), typeof(string), typeof(AppWindow));

        public static readonly DependencyProperty IsSupportExpiredProperty = DependencyProperty.Register(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63185),
                typeof(bool), typeof(AppWindow));

        public static readonly DependencyProperty IsLicenseRevokedProperty = DependencyProperty.Register(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63218),
                typeof(bool), typeof(AppWindow));

        public static readonly DependencyProperty AlignToolBarProperty = DependencyProperty.Register(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63251),
        typeof(HorizontalAlignment), typeof(AppWindow));

        public static readonly DependencyProperty AlignMenuIconProperty =
            DependencyProperty.Register(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63276), typeof(HorizontalAlignment), typeof(AppWindow));

        /// <summary>
        /// Attached and inheritable with a Bottom default, so a value set on an ancestor reaches
        /// descendant elements, and OnMenuPlacementChanged runs on each change.
        /// </summary>
        public static readonly DependencyProperty MenuPlacementProperty =
          DependencyProperty.RegisterAttached(A.c245f94487fdb649628c9d79fa80477fb.c6500f18ff5e919ad6da624340ead9af7(63303), typeof(PlacementMode), typeof(AppWindow),
            new FrameworkPropertyMetadata(PlacementMode.Bottom,
            FrameworkPropertyMetadataOptions.Inherits,
            new PropertyChangedCallback(OnMenuPlacementChanged)));

        /// <summary>
        /// Set in the constructor to the window being built.
        /// </summary>
        public static Window MainWindow { get; set; }

        /// <summary>
        /// Each of these reads the control's current selection on every access, so the value is
        /// never cached.
        /// </summary>
        public Line SelectedLine => linesControl.SelectedItem;

        public IList SelectedCalls => _activeCallControl.SelectedItems;

        private ParkedCall SelectedParkedCall => _parkedCallControl.SelectedItem;

        /// <summary>
        /// Unlike the _profile snapshot, this returns whatever profile the configuration service
        /// currently holds, including one reloaded later.
        /// </summary>
        private Profile Profile => ProfileConfigurationService.Current.Profile;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Native Win32 call that asks the system to bring the window with the given handle to the
        /// foreground; the handle is passed as an int.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hWnd);

        #endregion
    }
}
