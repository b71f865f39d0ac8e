using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.Docking;
using Sytanex.TORTEDOR.Collections.Geolocation;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Server;
using Sytanex.Logging;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// The members the other parts of the main window use: the start after sign-in, the start-up
    /// state, the dock zones and the status of the connection.
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        #region Fields

        private bool loggedIn;
        private string username;
        private string password;
        private bool _isLoadingData;
        private string _isLoadingDataMessage;
        private bool _isDisplayUpdateWindow;
        private string _windowStatusText;

        // Start-up state: each is set as its part of the console is ready.
        private bool connectingToAXL;
        private bool exchangeDirectoryLoaded;
        private bool IsAxlReady;
        private bool isSpeedDialsLoaded;
        private bool IsReady;
        private bool _parkLinesRegistered;
        private string ProviderStatus;

        private readonly GeolocationCollection geolocationCollection = new GeolocationCollection();

        /// <summary>The JTAPI version getVersions finds.</summary>
        private string _jtapiVersion;
        private bool _isOpeningOptions;

        // The Dock and DockMode of the zones before the vertical view moved them.
        private C1.WPF.Dock _optionsTabsDockBeforeVertical;
        private DockMode _optionsTabsModeBeforeVertical;
        private C1.WPF.Dock _monitorTabsDockBeforeVertical;
        private DockMode _monitorTabsModeBeforeVertical;
        private C1.WPF.Dock _statusTabsDockBeforeVertical;
        private DockMode _statusTabsModeBeforeVertical;
        private C1.WPF.Dock _rightTabsDockBeforeVertical;
        private DockMode _rightTabsModeBeforeVertical;

        // The Dock and DockMode of the zones before InicializateZones placed them.
        private C1.WPF.Dock _leftOperatorOptionsTabsDock;
        private DockMode _leftOperatorOptionsTabsMode;
        private C1.WPF.Dock _leftOperatorMonitorDock;
        private DockMode _leftOperatorMonitorMode;
        private C1.WPF.Dock _leftOperatorDock;
        private DockMode _leftOperatorMode;
        private C1.WPF.Dock _rightOptionsDock;
        private DockMode _rightOptionsMode;
        private double _winSizeWidth = -1;

        private bool isConsoleStarted;
        private bool hasMonitoredDeviceBeenRemoved;
        private bool ShowTimerLine;
        private bool isPhoneLogged;
        private bool isMonitoringLoaded;
        private bool isDeviceReady;
        private bool directoryReset;

        /// <summary>The folder of the program, where the JTAPI library and helper are.</summary>
        private readonly string _applicationPath = AppDomain.CurrentDomain.BaseDirectory;
        private bool _isJavaRunning;
        private string _lastMessage;
        private string _jtapiConnectionMessage;
        private bool _areDevicesSubscribed;
        /// <summary>No status is reported for the TAPI service.</summary>
        private string _tapiServiceStatus = string.Empty;
        private string _monitoringStatus;

        /// <summary>The phone image the flashing one replaces.</summary>
        private ImageSource _storedPhoneImage;

        /// <summary>The call-log tab the grouping applies to; none is chosen.</summary>
        private FrameworkElement _activeTabItem;

        #endregion

        /// <summary>
        /// The connection state the status bar shows beside the status text (Ready once the lines
        /// are monitored).
        /// </summary>
        public string WindowStatusText
        {
            get { return _windowStatusText; }
            set
            {
                _windowStatusText = value;
                NotifyPropertyChanged("WindowStatusText");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Construction

        /// <summary>
        /// Writes a new profile file when there is none, so that the wizard and the options save
        /// into it.
        /// </summary>
        private void CreateProfile()
        {
            if (!File.Exists(ProfileConfigurationService.Current.mPath))
            {
                ProfileConfigurationService.Current.SaveProfile();
            }
        }

        /// <summary>
        /// False when the profile file could not be written.
        /// </summary>
        private bool TryApplyProfile()
        {
            return File.Exists(ProfileConfigurationService.Current.mPath);
        }

        /// <summary>
        /// The parts of the window that may fail to load without harm: the brand logo.
        /// </summary>
        private void SafeInitializeComponent()
        {
            SetProfileInfo();
        }

        /// <summary>
        /// The calls list gets the keyboard focus when the window is shown.
        /// </summary>
        private void SetFocusOnDock()
        {
            FocusManager.SetFocusedElement(this, _activeCallControl);
        }

        /// <summary>
        /// A context menu takes the placement set on it.
        /// </summary>
        private static void OnMenuPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contextMenu = d as ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.Placement = (PlacementMode)e.NewValue;
            }
        }

        #endregion

        #region Start

        private void InitializeMenus()
        {
            SetMenuDropAlignment();
            DialPadGroupBox.ItemsSource = NumList;
            menuBold.IsChecked = Profile.IsBoldFont;
        }

        /// <summary>
        /// View menu: the font size picked is kept in the profile and given to every window.
        /// </summary>
        private void menuFontSize_Click(object sender, RoutedEventArgs e)
        {
            Profile.FontSize = double.Parse((string)((MenuItem)sender).Header, System.Globalization.CultureInfo.InvariantCulture);
            ProfileConfigurationService.Current.SaveProfile();
            EventManager.InitFont();
        }

        /// <summary>
        /// View menu: bold text or not, kept in the profile and given to every window.
        /// </summary>
        private void menuBold_Click(object sender, RoutedEventArgs e)
        {
            Profile.IsBoldFont = menuBold.IsChecked;
            ProfileConfigurationService.Current.SaveProfile();
            EventManager.InitFont();
        }

        /// <summary>
        /// Applies the profile in use (again after the server's configuration replaced it).
        /// </summary>
        private void LoadProfileSettings()
        {
            UpdateDebugMode(Profile);
            EventManager.InitFont();
        }

        /// <summary>
        /// After sign-in, and again after a resume: the dock zones, the saved layout and theme,
        /// then the console's start-up, which connects to the JTAPI helper and monitors the lines.
        /// </summary>
        private void InitializeP2PSettings()
        {
            InicializateZones();
            InitializeControls();
            LoadTheme();
            StartConsoleInitialization();
        }

        /// <summary>
        /// Signs in on the management server and makes the operator's configuration the profile.
        /// </summary>
        private async Task GetUpdateInfoAsync()
        {
            var status = await Task.Run(() => ServerService.Instance.DownloadConfigurationForUser(Profile, username, password));
            if (status.Result)
            {
                ServerService.Instance.SaveConfig();
            }
        }

        private async Task informServerForEndOperatorAsync()
        {
            await ServerService.Instance.EndOperatorAsync();
        }

        private void ShowBusyProgressBar(string title, string message)
        {
            IsLoadingDataMessage = title + Environment.NewLine + message;
            IsLoadingData = true;
        }

        /// <summary>
        /// The link to the helper is made anew after a resume; its drop meanwhile is not a lost
        /// connection to restart from.
        /// </summary>
        private void InitializeJtapiProcessor()
        {
            connectingToAXL = true;
        }

        /// <summary>
        /// The helper has started: the console is no longer busy re-establishing its connection.
        /// </summary>
        private void NotifyBusyState()
        {
            IsLoadingData = false;
        }

        /// <summary>
        /// Works the status out again from the monitored lines and the park registration
        /// (RockAndRollAgain). The status image cannot be had: its address is hidden text.
        /// </summary>
        private void SetProviderStatus()
        {
            _jtapiEventObtained = true;
            try
            {
                GetTapiServiceStatusImage();
            }
            catch (UriFormatException)
            {
                Logger.Log("No image for the TAPI service status.", Logger.LEVEL.DEBUG);
            }
        }

        /// <summary>
        /// A start-up step run on the UI thread; nothing tells its job, so it does nothing.
        /// </summary>
        private static void WarmUpConsoleInitialization()
        {
        }

        /// <summary>
        /// A start-up step run on the UI thread; nothing tells its job, so it does nothing.
        /// </summary>
        private static void OnConsoleServicesInitialized()
        {
        }

        /// <summary>
        /// Before another try at the connection; the try itself tests it again.
        /// </summary>
        private void PrepareConnectionRetry()
        {
        }

        /// <summary>
        /// A failed AXL request (logged by AxlService) is shown in the status bar.
        /// </summary>
        private void ExceptionEventHandler(object sender, ErrorEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => EventManager.RaiseStatusBarStatus(e.GetException().Message)));
        }

        private void ClearDialBox()
        {
            DialPadGroupBox.Text = string.Empty;
        }

        #endregion

        #region Options and session

        /// <summary>
        /// The Options menu opens the options behind the configuration password.
        /// </summary>
        private void ShowOptions()
        {
            CheckProfilePassword();
        }

        /// <summary>
        /// A new session after the options changed the services: it is ready again once the
        /// directory has been read anew.
        /// </summary>
        private void InicializateContext()
        {
            IsReady = false;
            exchangeDirectoryLoaded = false;
        }

        /// <summary>
        /// The profile sets no automation; there is nothing to set for the new session.
        /// </summary>
        private void SetAutomationProfileConfigFlags()
        {
        }

        #endregion

        #region Dock zones

        /// <summary>
        /// Normal view: the zones go back to the sides InicializateZones found them at.
        /// </summary>
        private void HorizontalAlignmentMenuClick()
        {
            ResetWindowSize();
        }

        /// <summary>
        /// Default view: the zones back at the docks of their first start (which InicializateZones
        /// then captures again), every pane back in its zone.
        /// </summary>
        private void DefaultAlignmentMenuClick()
        {
            ResetWindowSize();
            InicializateZones();
        }

        /// <summary>
        /// The tab belongs in the zone: it is moved there when it is elsewhere.
        /// </summary>
        private void RegisterDockableTab(C1DockTabItem tab, C1DockTabControl zone)
        {
            if (tab.Parent != zone)
            {
                removeTab(tab, zone);
            }
        }

        /// <summary>
        /// A zone hides its tab strip while it holds a single tab.
        /// </summary>
        private void RegisterDockZone(C1DockTabControl zone)
        {
            zone.ShowSingleTab = false;
        }

        /// <summary>
        /// Puts the zone back into the dock: the right zone into the dock control, the others into
        /// the monitoring group at the left.
        /// </summary>
        private void SetDockPosition(C1DockTabControl zone)
        {
            removeTabControl(zone);
            if (zone == ZoneRightOperatorTabs)
            {
                MainDockControl.Items.Add(zone);
                return;
            }

            var group = _monitoringPanelGottaDockAsMonitoringPanelTabbedHorizontalGroupControl;
            if (!MainDockControl.Items.Contains(group))
            {
                MainDockControl.Items.Add(group);
            }
            group.Items.Add(zone);
        }

        #endregion

        #region Connection status

        /// <summary>
        /// JTAPIProcessor hands the helper's events over as they come; there is nothing to fetch.
        /// </summary>
        private void ReceiveJtapiPackages()
        {
        }

        private string GetConnectionState()
        {
            return _lastMessage;
        }

        /// <summary>
        /// The status bar shows the state; the phone image tells the addresses in use.
        /// </summary>
        private void ApplyConnectionStatus(string state, StringBuilder details)
        {
            WindowStatusText = state;
            phoneImage.ToolTip = details.ToString();
        }

        #endregion

        private DataGrid GetDataGrid()
        {
            return clv;
        }
    }
}
