/*
 * Runs the console's startup sequence. It keeps checking the connection to the telephony back end
 * until that succeeds or the user declines to retry. It then loads dial rules and starts the
 * device cache, status, directory, queue, call-forward and logging services, loads speed dials,
 * and finally restarts the Java process and listens to it. Steps that touch controls are sent to
 * the application dispatcher with synchronous Invoke calls, so each one finishes before the next
 * step starts. SetSpeedDials sets its loaded flag and then calls WaitLineAndExchangeLoadingDone,
 * which ties speed-dial loading to the readiness flags that StartConsoleInitialization resets.
 */
namespace Sytanex.TORTEDOR.Desktop
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Sytanex.TORTEDOR.EventManagers.BackgroundWorkers;
    using Sytanex.TORTEDOR.EventsArgs.Events;
    using Sytanex.TORTEDOR.Models.BaseEntities;
    using Sytanex.TORTEDOR.Models.Entities;
    using Sytanex.TORTEDOR.Monitoring;
    using Sytanex.TORTEDOR.Services.Config;
    using Sytanex.TORTEDOR.Services.CUCMHelper;
    using Sytanex.TORTEDOR.Services.DeviceCache;
    using Sytanex.TORTEDOR.Services.Java;
    using Sytanex.TORTEDOR.Services.Log;
    using Sytanex.TORTEDOR.Services.Server.HeartBeatManager;
    using Sytanex.TORTEDOR.Services.Server.SharedNotes;
    using Sytanex.TORTEDOR.Services.Server.SpeedDialManager;
    using Sytanex.TORTEDOR.Services.Services.Operator.CallQueueStatus;
    using Sytanex.TORTEDOR.Services.Socket;
    using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
    using Sytanex.TORTEDOR.ViewModels.Entities.Lines;
    using Sytanex.Logging;
    using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

    /// <summary>
    ///     Interaction logic for AppWindow.xaml
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        #region Methods

        #region Public Methods

        /// <summary>
        /// For server-managed profiles, speed dials are fetched from the server before the local
        /// collection is initialized. The lock state only chooses the context menu text: a locked
        /// layout offers the unlock command, an unlocked one the lock command.
        /// </summary>
        public async Task SetSpeedDials()
        {
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                await SpeedDialManager.Instance.GetAllSpeedDialsFromServer();
            }
            var isSpeedDialsLocked = false;

            // A failure reading the layout is logged and treated as unlocked, so speed-dial
            // loading still goes on.
            try
            {
                isSpeedDialsLocked = LayoutService.Instance.layout.IsSpeedDialsLocked;
            }
            catch (Exception e)
            {
                Logger.Log("AppWindow.SetSpeedDials : " + e.Message, Logger.LEVEL.ERROR);
            }

            Sytanex.TORTEDOR.Collections.SpeedDials.SpeedDialDataContext.ContextMenuCommandText = isSpeedDialsLocked ? LanguageService.Current.AppWindowUnLockSpeedDials : LanguageService.Current.AppWindowLockSpeedDials;

            Sytanex.TORTEDOR.Collections.SpeedDials.SpeedDialDataContext.RemoveSpecialColumns();

            await Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().Initialize();
            // speedDialReset chooses between a full reload of all tabs, during which IsReady is
            // cleared, and a plain LoadTabs. Both run on the dispatcher thread because they touch
            // the speed-dial control.
            if (this.speedDialReset)
            {
                Logger.Log("SetSpeedDials: ReloadAllTabs", Logger.LEVEL.INFO);
                this.IsReady = false;
                Application.Current.Dispatcher.Invoke(new Action(this.ReloadSpeedDialTabs));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Logger.Log("SpeedDials: resetting layout..", Logger.LEVEL.INFO);
                    this.speedDial.LoadTabs();
                }));
            }
            // The loaded flag is set after the tabs are built and just before
            // WaitLineAndExchangeLoadingDone is called, so that check already sees speed dials as
            // done.
            EventManager.UpdateSpeedDialMonitor();
            this.isSpeedDialsLoaded = true;
            this.WaitLineAndExchangeLoadingDone();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Declared async void, so callers cannot await it or see when it finishes. Each await lets
        /// the calling thread go on while services start.
        /// </summary>
        private async void StartConsoleInitialization()
        {
            // Every readiness flag is reset first, so later completion checks only count work done
            // in this run.
            this.SetControlsEnabledStatus(true);
            _jtapiEventObtained = false;
            this.IsReady = false;
            MinOf1MonitoredLine = false;
            this.IsAxlReady = false;
            this.isSpeedDialsLoaded = false;
            this.exchangeDirectoryLoaded = false;
            EventManager.RaiseStatusBarStatus(LanguageService.Current.StatusBarStatusStartingServices, false);
            this.UpdateJTAPIConnectionStatus("App", LanguageService.Current.MainWindowStatusWaitingToConnect);
            Logger.Log("NetInformer start", Logger.LEVEL.INFO);
            Logger.Log(string.Format("thread id: {0}", Thread.CurrentThread.ManagedThreadId), Logger.LEVEL.INFO);
            // Both a false result from getVersions and a UriFormatException ask the user. Retry
            // prepares another attempt; any other answer, including a closed dialog (null), exits
            // the process with code 0. Only a successful getVersions leaves the loop, and other
            // exception types are not caught here.
            while (true)
            {
                try
                {
                    if (!this.getVersions())
                    {
                        bool? retry = this.ShowValidateMessage("App", LanguageService.Current.MainWindowStatusCannotCommunicate, true);
                        if (retry == true)
                        {
                            this.PrepareConnectionRetry();
                        }
                        else
                        {
                            Environment.Exit(0);
                        }
                    }
                    else
                    {
                        Logger.Log("Jtapi connected", Logger.LEVEL.INFO);
                        break;
                    }
                }
                catch (UriFormatException)
                {
                    bool? retry = this.ShowValidateMessage("App", LanguageService.Current.MainWindowStatusCannotCommunicate, true);
                    if (retry == true)
                    {
                        this.PrepareConnectionRetry();
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }
            }
            // With CUCM sync on, the profile's dial rules and directory lookup rules are replaced
            // by those read from CUCM, before the directory service is initialized further down.
            if (ProfileConfigurationService.Current.Profile.SyncDialRulesWithCUCM)
            {
                ProfileConfigurationService.Current.Profile.DialRules = CUCMInfoService.Instance.GetDialRules(CUCMInfoService.DialRuleType.DIAL_RULE);
                ProfileConfigurationService.Current.Profile.DirectoryLookupRules = CUCMInfoService.Instance.GetDialRules(CUCMInfoService.DialRuleType.DIRECTORY_RULE);
            }
            Logger.Log("Warming up console initialization logic.", Logger.LEVEL.INFO);
            Application.Current.Dispatcher.Invoke(new Action(WarmUpConsoleInitialization));
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                await SharedNoteService.Instance().SharedNotesStartup();
            }
            Logger.Log("Running console initialization logic.", Logger.LEVEL.INFO);
            // The cache is reset before Init, and Init runs on a thread-pool thread. Because the
            // lambda has no await inside, the awaited task completes only after Init has returned.
            DeviceExtCache.Current.ResetInitialization();
            await Task.Factory.StartNew<Task>(async () =>
            {
                DeviceExtCache.Current.Init();
            });
            InitializeStatusService();
            Logger.Log("Loading directory configuration.", Logger.LEVEL.INFO);
            ProfileConfigurationService.Current.Profile.InitDirectoryService();
            CallQueueStatusService.Current.Start();
            CallForwardStatusBG.Current.Init();
            Logger.Log("Initializing logging service.", Logger.LEVEL.INFO);
            LogFilePackageService.Current.Init(ApplicationConfigurationService.Current.LocalDataDirectory);
            // OnConsoleServicesInitialized runs on the dispatcher after all the services above
            // have started and before speed dials load.
            Application.Current.Dispatcher.Invoke(new Action(OnConsoleServicesInitialized));
            await this.SetSpeedDials();
            // After the speed-dial tabs registered their columns, so their Exchange column is found too.
            Application.Current.Dispatcher.Invoke(new Action(SetDirectoryColumnsVisibility));
            // For server-managed consoles, the heartbeat and SignalR listening start only after
            // speed dials and directory column visibility are set.
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                await SharedNoteService.Instance().SharedNotesStartup();
                HeartBeat.Instance();
                await SignalRClient.Instance.StartListening();
            }
            Application.Current.Dispatcher.Invoke(new Action(PrepareLines));
            Logger.Log("", Logger.LEVEL.INFO);
            // Any Java process started by this window is stopped, and leftover ones are killed by
            // PID, before a fresh start. StartListening is called on _java after StartJava has
            // run.
            if (this._isJavaRunning)
            {
                this.StopJava();
                this._isJavaRunning = false;
            }
            JavaLauncher.KillJavaPID();
            this.StartJava();
            Logger.Log(string.Format("thread id: {0}", Thread.CurrentThread.ManagedThreadId), Logger.LEVEL.INFO);
            this._java.StartListening();
        }

        /// <summary>
        /// Matches a ringing event against lines and calls. A line matches when its number equals
        /// MonitoredNumber and Partition.IsEquals accepts the partitions. A call matches on ID
        /// against CallIDIntValue and on its line number. RingingArgs must be set before any match
        /// method is called.
        /// </summary>
        private sealed class LineRingingMatcher
        {
            public LineRingingEventArg RingingArgs;

            public LineRingingMatcher() { }

            public bool MatchesLine(RegularLineVM line) => (line.Number == this.RingingArgs.MonitoredNumber && Partition.IsEquals(line.Partition, this.RingingArgs.Partition, false));

            public bool MatchesRingingLine(RegularLineVM line) => (line.Number == this.RingingArgs.MonitoredNumber && Partition.IsEquals(line.Partition, this.RingingArgs.Partition, false));

            public bool MatchesCall(DirectCallVM call) => (call.ID == this.RingingArgs.CallIDIntValue && call.Line.Number == this.RingingArgs.MonitoredNumber);
        }

        private sealed partial class cdd90e634bf941da43a2ea7b16518dfed
        {
            public string c4dc8bbc72ca43e5693626629e37b313d;

            public cdd90e634bf941da43a2ea7b16518dfed() { }
        }

        /// <summary>
        /// Compares ColumnId with "header" using ordinal, case-sensitive string.Equals. A null
        /// ColumnId gives false.
        /// </summary>
        private static bool IsHeaderColumn(GridViewColumnInfo column) => string.Equals(column.ColumnId, "header");

        private static bool IsHeaderColumn2(GridViewColumnInfo column) => string.Equals(column.ColumnId, "header");

        private static bool IsHeaderColumn3(GridViewColumnInfo column) => string.Equals(column.ColumnId, "header");

        private static bool IsHeaderColumn4(GridViewColumnInfo column) => string.Equals(column.ColumnId, "header");

        private void ReloadSpeedDialTabs()
        {
            this.speedDial.ReloadAllTabs();
        }

        /// <summary>
        /// Builds a key from number and partition name: number 1001 in partition Internal gives
        /// "1001!Internal". A null partition name concatenates as empty, giving "1001!".
        /// </summary>
        private static string GetLineKey(Line line) => line.Number + "!" + line.PartitionName;

        /// <summary>
        /// Stops line monitoring, clears the line collection, directory refreshing and queue
        /// status, then shows the loading-data status without the flag the start path also passes
        /// as false.
        /// </summary>
        private void StopLineMonitoring()
        {
            MonitoringService.StopMonitoringLines();
            EventManager.ClearLineCollection();
            this._profile.StopDirectoryRefreshing();
            CallQueueStatusService.Current.Stop();
            EventManager.RaiseStatusBarStatus(LanguageService.Current.StatusBarStatusLoadingData, false);
        }

        /// <summary>
        /// Keeps a clone of the current image so RestorePhoneImage can put it back after
        /// ShowFlashingPhoneImage replaces it. If this is not called first, restore sets whatever
        /// was stored before, possibly null.
        /// </summary>
        private void StorePhoneImage()
        {
            this._storedPhoneImage = this.phoneImage.Source.Clone();
        }

        private void ShowFlashingPhoneImage()
        {
            // The pack URI loads the flashing phone icon from the application's own resources.
            this.phoneImage.Source = BitmapFrame.Create(new Uri("pack://application:,,,/Images/phone-flash-48.png"));
        }

        private void RestorePhoneImage()
        {
            this.phoneImage.Source = this._storedPhoneImage;
        }

        #endregion

        #endregion
    }
}
