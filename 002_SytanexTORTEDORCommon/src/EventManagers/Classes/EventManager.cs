using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.Lines;

namespace Sytanex.TORTEDOR.EventManagers.Classes
{
    /// <summary>
    /// The program's events: windows and services raise them here and every subscriber gets them.
    /// It also keeps the monitored lines, their calls and the parked calls, which the JTAPI helper's
    /// events fill, and sends the call commands of the windows on through CUCMCommandManager.
    /// </summary>
    public static class EventManager
    {
        private static readonly ObservableCollection<RegularLineVM> RegularLines = new ObservableCollection<RegularLineVM>();
        private static readonly ObservableCollection<DirectCallVM> DirectCalls = new ObservableCollection<DirectCallVM>();

        public static event EventHandler<ChangeFontSizeEventArg> ChangeFontSizeEvent;
        public static event EventHandler<ChangeFontWeightEventArg> ChangeFontWeightEvent;
        public static event EventHandler<ChangeThemeEventArgs> ChangeThemeEvent;
        public static event EventHandler ReloadLicenseInformation;

        public static event EventHandler<JavaStartEventArgs> JavaStartEvent;
        public static event EventHandler<JavaReadyEventArg> JavaReadyEvent;
        public static event EventHandler<JavaProviderInServiceEventArg> JavaProviderInServiceEvent;
        public static event EventHandler<ParkRegDoneEventArg> ParkRegDoneEvent;
        /// <summary>The helper monitors a line.</summary>
        public static event EventHandler ActiveLineDetectedEvent;
        public static event EventHandler<LineRingingEventArg> LineRingingEvent;
        public static event EventHandler<StartDirectCallEventArg> StartDirectCallEvent;
        public static event EventHandler<RemoveDirectCallEventArg> RemoveDirectCallEvent;
        public static event EventHandler<UnlockDialPadOKButtonEventArg> UnlockDialPadOKButtonEvent;
        /// <summary>The link to the helper dropped while it was not being stopped.</summary>
        public static event EventHandler JtapiConnectionLost;
        /// <summary>The helper could not monitor a line.</summary>
        public static event EventHandler DeviceSubscribeFailedEvent;
        /// <summary>The helper process ended without the console asking it to.</summary>
        public static event EventHandler JavaCrashEvent;

        /// <summary>
        /// Asks the main window for a dial pad and gets the operator's answer in the argument. A
        /// field, as the windows invoke it directly.
        /// </summary>
        public static EventHandler<DialPadEventArg> DialPadWindow;

        /// <summary>
        /// The calls waiting on park numbers (ParkedCallDataContext shows them).
        /// </summary>
        internal static ObservableCollection<ParkedCallVM> ParkedCalls { get; } = new ObservableCollection<ParkedCallVM>();

        /// <summary>Sends the profile's font size and weight to every window that follows them.</summary>
        public static void InitFont()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            ChangeFontSizeEvent?.Invoke(null, new ChangeFontSizeEventArg { FontSize = profile.FontSize });
            ChangeFontWeightEvent?.Invoke(null, new ChangeFontWeightEventArg { IsBold = profile.IsBoldFont });
        }

        public static void ChangeTheme(string themeName)
        {
            ChangeThemeEvent?.Invoke(null, new ChangeThemeEventArgs { ThemeName = themeName });
        }

        public static void RaiseReloadLicenseInformation()
        {
            ReloadLicenseInformation?.Invoke(null, EventArgs.Empty);
        }

        #region Lines

        public static void AddRegularLine(string number, string mac, Partition partition, string label, bool isSilenced, string lineColor)
        {
            RegularLines.Add(new RegularLineVM
            {
                Number = number,
                MAC = mac,
                Partition = partition,
                Label = label,
                IsSilenced = isSilenced,
                LineColor = lineColor
            });
        }

        public static void ClearLineCollection()
        {
            RegularLines.Clear();
        }

        public static ObservableCollection<RegularLineVM> GetRegularLineCollection()
        {
            return RegularLines;
        }

        /// <summary>
        /// The line selected in the lines list; null when none is.
        /// </summary>
        public static Line GetSelectedLine()
        {
            return RegularLines.FirstOrDefault(l => l.IsSelected);
        }

        /// <summary>
        /// Writes what the operator changed on the lines (label, silence, colour) into the profile.
        /// </summary>
        public static void SaveProfileLines()
        {
            var profileLines = ProfileConfigurationService.Current.Profile.MonitoredDev.Lines;
            foreach (var line in RegularLines)
            {
                var profileLine = profileLines.FirstOrDefault(l => IsSameLine(l, line));
                if (profileLine == null)
                    continue;
                profileLine.Label = line.Label;
                profileLine.IsSilenced = line.IsSilenced;
                profileLine.LineColor = line.LineColor;
            }
        }

        public static void StopMonitoring()
        {
            MonitoringService.StopMonitoringLines();
        }

        /// <summary>
        /// The line of the lines list the helper names; a line of its own when the list lacks it.
        /// </summary>
        internal static Line FindLine(string mac, string number, string partitionName)
        {
            var line = new Line { MAC = mac, Number = number, Partition = new Partition(partitionName, null, null) };
            return RegularLines.FirstOrDefault(l => IsSameLine(l, line)) ?? line;
        }

        private static bool IsSameLine(Line first, Line second)
        {
            return first.MAC == second.MAC && first.Number == second.Number && first.PartitionName == second.PartitionName;
        }

        #endregion

        #region Calls

        public static ObservableCollection<DirectCallVM> GetDirectCallCollection()
        {
            return DirectCalls;
        }

        public static IEnumerable<DirectCallVM> GetSelectedDirectCalls()
        {
            return DirectCalls.Where(c => c.IsSelected).ToList();
        }

        public static void MakeCall(string mac, string lineNumber, string destination, Partition partition)
        {
            CUCMCommandManager.MakeCall(mac, lineNumber, destination, partition);
            // The number is dialled; the dial box keeps it in its list only.
            ClearDialBoxEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Consults number and transfers the call to it when the operator completes; dialPad asks
        /// for the pad (DialPadWindow when none is given).
        /// </summary>
        public static void ConsultTransfer(Call call, string number, bool isLocked, EventHandler<DialPadEventArg> dialPad = null)
        {
            Consult(call, number, isLocked, DialPadButtonStates.Transfer, DialPadTitles.CompleteTransfer, false, dialPad);
        }

        /// <summary>
        /// Consults number and joins it to the call when the operator completes; dialPad asks for
        /// the pad (DialPadWindow when none is given).
        /// </summary>
        public static void Conference(Call call, string number, bool isLocked, EventHandler<DialPadEventArg> dialPad = null)
        {
            Consult(call, number, isLocked, DialPadButtonStates.Conference, DialPadTitles.CompleteConference, true, dialPad);
        }

        /// <summary>
        /// Conferences the other calls (of the same line) into the call.
        /// </summary>
        public static void JoinCalls(Call call, List<Call> calls)
        {
            CUCMCommandManager.JoinCalls(call.Line.MAC, call.Line.Number, call.Line.PartitionName, call.ID,
                calls.Where(c => c.ID != call.ID).Select(c => c.ID));
        }

        public static void RemoveAllCalls()
        {
            DirectCalls.Clear();
        }

        /// <summary>
        /// Holds the call and calls number from its line, then asks for a dial pad on which the
        /// operator completes (transfer or conference) or cancels; with isLocked its OK waits until
        /// number answers.
        /// </summary>
        private static void Consult(Call call, string number, bool isLocked, DialPadButtonStates action, DialPadTitles title, bool conference, EventHandler<DialPadEventArg> dialPad)
        {
            var line = call.Line;
            CUCMCommandManager.ConsultCall(line.MAC, line.Number, line.PartitionName, call.ID, number);
            var arg = new DialPadEventArg(action, title, number) { IsLocked = isLocked };
            (dialPad ?? DialPadWindow)?.Invoke(null, arg);
            if (arg.DialogResult)
                CUCMCommandManager.CompleteConsult(line.MAC, line.Number, line.PartitionName, call.ID, conference);
            else
                CUCMCommandManager.CancelConsult(line.MAC, line.Number, line.PartitionName, call.ID);
        }

        /// <summary>
        /// A call appeared on the line or changed; StartDirectCallEvent tells when it is answered.
        /// </summary>
        internal static void SetDirectCall(Line line, int id, CallStates state, string remoteNumber)
        {
            var call = DirectCalls.FirstOrDefault(c => c.ID == id && IsSameLine(c.Line, line));
            var started = state == CallStates.Active && (call == null || call.State == CallStates.Ringing || call.State == CallStates.OutboundDialling);
            if (call == null)
            {
                DirectCalls.Add(new DirectCallVM { ID = id, Line = line, Partition = line.Partition, Number = remoteNumber, RemoteNumber = remoteNumber, State = state });
                // Auto focus: a new call, made or received, brings the main window forward.
                if (ProfileConfigurationService.Current.Profile.IsAutoFocus)
                    ActivateMainWindowEvent?.Invoke(null, EventArgs.Empty);
            }
            else
            {
                call.RemoteNumber = remoteNumber;
                call.State = state;
            }
            if (started)
                StartDirectCallEvent?.Invoke(null, new StartDirectCallEventArg());
        }

        internal static void RemoveDirectCall(Line line, int id)
        {
            var call = DirectCalls.FirstOrDefault(c => c.ID == id && IsSameLine(c.Line, line));
            if (call == null)
                return;
            DirectCalls.Remove(call);
            RemoveDirectCallEvent?.Invoke(null, new RemoveDirectCallEventArg());
        }

        #endregion

        #region Parked calls

        public static void ParkCall(DirectCallVM call)
        {
            CUCMCommandManager.ParkCall(call.Line.MAC, call.Line.Number, call.Line.PartitionName, call.ID);
        }

        /// <summary>
        /// Parks the first selected call that is talking.
        /// </summary>
        public static void ParkCurrentSelectedActiveCall()
        {
            var call = GetSelectedDirectCalls().FirstOrDefault(c => c.State == CallStates.Active);
            if (call != null)
                ParkCall(call);
        }

        /// <summary>
        /// Parks the first call that is talking.
        /// </summary>
        public static void ParkAnyActiveCall()
        {
            var call = DirectCalls.FirstOrDefault(c => c.State == CallStates.Active);
            if (call != null)
                ParkCall(call);
        }

        /// <summary>
        /// Takes the parked call onto the selected line, or the line that parked it when none is selected.
        /// </summary>
        public static void UnparkCall(ParkedCall call)
        {
            var line = GetSelectedLine() ?? call.Line;
            CUCMCommandManager.UnparkCall(line.MAC, line.Number, line.PartitionName, call.ParkNumber);
        }

        /// <summary>
        /// Sends the parked call back to the line that parked it, where it rings.
        /// </summary>
        public static void RevertCall(ParkedCall call)
        {
            CUCMCommandManager.RevertCall(call.ParkNumber);
        }

        public static void RevertCurrentSelectedParkedCall()
        {
            var call = ParkedCalls.FirstOrDefault(c => c.IsSelected);
            if (call != null)
                RevertCall(call);
        }

        public static void RemoveAllParkedCall()
        {
            ParkedCalls.Clear();
        }

        internal static void AddParkedCall(string parkNumber, string parkPartition, int id, string number, Line parkedBy)
        {
            ParkedCalls.Add(new ParkedCallVM
            {
                ParkNumber = parkNumber,
                Partition = new Partition(parkPartition, null, null),
                ID = id,
                Number = number,
                RemoteNumber = number,
                Line = parkedBy,
                State = CallStates.OnHold
            });
        }

        internal static void RemoveParkedCall(string parkNumber, int id)
        {
            var call = ParkedCalls.FirstOrDefault(c => c.ParkNumber == parkNumber && c.ID == id);
            if (call != null)
                ParkedCalls.Remove(call);
        }

        #endregion

        #region JTAPI helper

        /// <summary>
        /// Tells whether the link to the JTAPI helper is ready (JavaReadyEvent).
        /// </summary>
        public static void RaiseJavaCommunicationReady(bool isReady)
        {
            JavaReadyEvent?.Invoke(null, new JavaReadyEventArg { IsReady = isReady });
        }

        internal static void RaiseJavaStart()
        {
            JavaStartEvent?.Invoke(null, new JavaStartEventArgs());
        }

        internal static void RaiseJavaProviderInService(string callManagerAddress)
        {
            JavaProviderInServiceEvent?.Invoke(null, new JavaProviderInServiceEventArg { InServiceCMIP = callManagerAddress });
        }

        internal static void RaiseParkRegDone()
        {
            ParkRegDoneEvent?.Invoke(null, new ParkRegDoneEventArg());
        }

        internal static void RaiseActiveLineDetected()
        {
            ActiveLineDetectedEvent?.Invoke(null, EventArgs.Empty);
        }

        internal static void RaiseLineRinging(LineRingingEventArg arg)
        {
            LineRingingEvent?.Invoke(null, arg);
        }

        internal static void RaiseUnlockDialPadOKButton(string outboundCallId)
        {
            UnlockDialPadOKButtonEvent?.Invoke(null, new UnlockDialPadOKButtonEventArg { OutboundCallID = outboundCallId });
        }

        internal static void RaiseJtapiConnectionLost()
        {
            JtapiConnectionLost?.Invoke(null, EventArgs.Empty);
        }

        internal static void RaiseDeviceSubscribeFailed()
        {
            DeviceSubscribeFailedEvent?.Invoke(null, EventArgs.Empty);
        }

        internal static void RaiseJavaCrash()
        {
            JavaCrashEvent?.Invoke(null, EventArgs.Empty);
        }

        #endregion

        // Notes and shortcut keys
        public static event EventHandler<NotePopupWindowEventArg> NotePopupWindowEvent;
        public static event EventHandler<NotesListPopWindowEventArg> NotesListPopWindowEvent;
        public static event EventHandler SelectFirstNoteEvent;
        public static event EventHandler<ShorcutKeysEventArgs> OpenShorcutKeysDialog;

        /// <summary>Has the main window show the shortcut keys dialog, owned by the window given.</summary>
        public static void RaiseOpenShorcutKeysDialog(System.Windows.Window window)
        {
            OpenShorcutKeysDialog?.Invoke(null, new ShorcutKeysEventArgs { window = window });
        }

        /// <summary>Has the open notes lists select their first note.</summary>
        public static void RaiseSelectFirstNote()
        {
            SelectFirstNoteEvent?.Invoke(null, EventArgs.Empty);
        }

        // Call panels: call history, toolbar refresh, messages
        public static event EventHandler UpdateToolbarEvent;
        public static event EventHandler<CustomErrorEventArg> CustomErrorMessage;

        /// <summary>
        /// The calls that left the lines, newest first (CallHistoryService shows them).
        /// </summary>
        internal static ObservableCollection<CallHistory> CallHistories { get; } = KeepCallHistory();

        /// <summary>Has the toolbar look again at what can be done (the selection changed).</summary>
        public static void UpdateToolbar()
        {
            UpdateToolbarEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Has the main window show the message in a message box.</summary>
        public static void ShowCustomErrorMessage(string message, string caption, object sender = null)
        {
            CustomErrorMessage?.Invoke(sender, new CustomErrorEventArg { Message = message, Caption = caption });
        }

        private static ObservableCollection<CallHistory> KeepCallHistory()
        {
            var history = new ObservableCollection<CallHistory>();
            DirectCalls.CollectionChanged += (sender, e) =>
            {
                if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    return;
                foreach (DirectCallVM call in e.OldItems)
                    history.Insert(0, new CallHistory { Number = call.RemoteNumber, Line = call.Line, State = call.State, SortingDate = DateTime.Now });
            };
            return history;
        }

        // AXL
        public static event EventHandler AxlConnectionFailedEvent;

        /// <summary>Tells the main window that the call manager's AXL service could not be used.</summary>
        public static void AxlConnectionFailed()
        {
            AxlConnectionFailedEvent?.Invoke(null, EventArgs.Empty);
        }

        // Speed dials
        public static event EventHandler<DirectoryGridUpdateEventArg> SpeedDialGridUpdateEvent;
        public static event EventHandler<SearchBehaviorEventArgs> SearchBehaviorEvent;
        public static event EventHandler<SpeedDialRemoteImportEventArg> SpeedDialRemoteImportEventHandler;
        public static event EventHandler<PopulateDialBoxEventArg> PopulateDialBoxEvent;
        public static event EventHandler SpeedDialsChangedEvent;

        /// <summary>Has the speed-dial lists build their columns again from the layout.</summary>
        public static void UpdateSpeedDialGrid()
        {
            SpeedDialGridUpdateEvent?.Invoke(null, new DirectoryGridUpdateEventArg());
        }

        /// <summary>The stored speed dials were read anew from the management server: the tabs show them.</summary>
        internal static void RaiseSpeedDialsChanged()
        {
            SpeedDialsChangedEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Shows the number in the main window's dial box.</summary>
        public static void PopulateDialBox(string number)
        {
            PopulateDialBoxEvent?.Invoke(null, new PopulateDialBoxEventArg { Number = number });
        }

        /// <summary>
        /// Adds the speed dial to the tab its Title names, unless the speed dials are locked or the
        /// tab is another operator's.
        /// </summary>
        public static void AddSpeedDial(SpeedDial speedDial)
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().AddToTab(speedDial);
        }

        /// <summary>
        /// The speed dials changed: they show the states known of their numbers, and the monitoring
        /// follows their numbers.
        /// </summary>
        public static void UpdateSpeedDialMonitor()
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().Update();
        }

        /// <summary>
        /// Has the JTAPI helper watch the numbers of the speed dials: whether each is busy.
        /// </summary>
        public static void MonitorSpeedDials()
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().Monitor();
        }

        /// <summary>
        /// Asks the JTAPI helper where the calls of each watched speed-dial number are forwarded.
        /// </summary>
        public static void GetInitialCallForwardPresence()
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().AskCallForward();
        }

        /// <summary>Asks the window for the speed dials of a phone book at an address.</summary>
        internal static void RaiseSpeedDialRemoteImport(SpeedDialRemoteImportEventArg arg)
        {
            SpeedDialRemoteImportEventHandler?.Invoke(null, arg);
        }

        internal static void SetSpeedDialState(string number, bool isBusy)
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().SetState(number, isBusy);
        }

        internal static void SetSpeedDialCallForward(string number, CallForwardStates state, string destination)
        {
            ViewModels.Entities.SpeedDials.SpeedDialCollection.GetInstance().SetCallForward(number, state, destination);
        }

        // Main-window events
        public static event EventHandler ClearDialBoxEvent;
        public static event EventHandler UpdateStatusEvent;
        public static event EventHandler<ConfigurationChangedEventArg> ConfigurationChangedEvent;
        public static event EventHandler<ShowSendTextWindowEventArg> ShowSendTextWindowEvent;
        public static event EventHandler<LineLabelWindowEventArg> LineLabelWindowEvent;
        public static event EventHandler<GenericEventArg<Line>> ChangeLineColorPopupWindowEvent;
        public static event EventHandler ActivateMainWindowEvent;
        public static event EventHandler<StatusBarStatusEventArg> StatusBarStatusChangedEventHandler;
        public static event EventHandler<DebugDialogWindowEventArg> OpenDebugDialogWindow;
        public static event EventHandler ShowOptionsPasswordDialogEvent;
        public static event EventHandler ReloadProfileEvent;
        public static event EventHandler RestartConsoleEvent;
        public static event EventHandler CloseAllWindowsEvent;

        /// <summary>Has the main window look at the connection state again.</summary>
        public static void RaiseUpdateStatus()
        {
            UpdateStatusEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Tells the main window whether the options changed what the services use.</summary>
        public static void ConfigurationChanged(bool isChanged)
        {
            ConfigurationChangedEvent?.Invoke(null, new ConfigurationChangedEventArg { IsChanged = isChanged });
        }

        /// <summary>Shows the text in the status bar; with isControlsEnabled, enables or disables the controls.</summary>
        public static void RaiseStatusBarStatus(string status, bool? isControlsEnabled = null)
        {
            StatusBarStatusChangedEventHandler?.Invoke(null, new StatusBarStatusEventArg { Status = status, IsControlsEnabled = isControlsEnabled });
        }

        /// <summary>Has the main window open the options behind the configuration password.</summary>
        public static void RaiseShowOptionsPasswordDialog(object sender)
        {
            ShowOptionsPasswordDialogEvent?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>Tells every window that the profile was saved anew.</summary>
        public static void ReloadProfile()
        {
            ReloadProfileEvent?.Invoke(null, EventArgs.Empty);
            // The new profile may search the speed dials otherwise.
            SearchBehaviorEvent?.Invoke(null, new SearchBehaviorEventArgs { SearchBehavior = ProfileConfigurationService.Current.Profile.SearchBehavior });
        }

        /// <summary>Has the main window restart the console; then every window closes.</summary>
        public static void RestartConsole()
        {
            RestartConsoleEvent?.Invoke(null, EventArgs.Empty);
            CloseAllWindowsEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Has the main window ask for a line's label; the answer comes back in the argument.</summary>
        public static void RaiseLineLabelWindow(LineLabelWindowEventArg lineLabel)
        {
            LineLabelWindowEvent?.Invoke(null, lineLabel);
        }

        /// <summary>Has the main window ask the operator to confirm debug mode; the answer comes back in the argument.</summary>
        public static void RaiseOpenDebugDialogWindow(DebugDialogWindowEventArg arg)
        {
            OpenDebugDialogWindow?.Invoke(null, arg);
        }

        /// <summary>Has the main window offer the line's colours.</summary>
        public static void RaiseChangeLineColorPopupWindow(Line line)
        {
            ChangeLineColorPopupWindowEvent?.Invoke(null, new GenericEventArg<Line>(line));
        }

        // Management server updates
        public static event EventHandler<UpdateInfoEventArg> UpdateAvailableEvent;

        /// <summary>Tells what the management server offers as the newest version.</summary>
        internal static void RaiseUpdateAvailable(UpdateInfoEventArg updateInfo)
        {
            UpdateAvailableEvent?.Invoke(null, updateInfo);
        }

        // Options pages
        public static event EventHandler<CustomDataChangedEventArg> CustomDataChangedEvent;

        /// <summary>Tells whether the named options page holds changed data.</summary>
        public static void CustomDataChanged(string name, bool isChanged)
        {
            CustomDataChangedEvent?.Invoke(null, new CustomDataChangedEventArg { Name = name, IsChanged = isChanged });
        }

        // Directory, its columns and options, Exchange presence
        public static event EventHandler<DirectoryGridUpdateEventArg> DirectoryGridUpdateEvent;
        /// <summary>The directory service (the sender) has read its source.</summary>
        public static event EventHandler RefreshDirectoryDone;

        /// <summary>Builds the profile's directory service anew and starts reading its source.</summary>
        public static void InitDirectoryService()
        {
            ProfileConfigurationService.Current.Profile.InitDirectoryService();
        }

        public static void RaiseRefreshDirectoryDone(object service)
        {
            RefreshDirectoryDone?.Invoke(service, EventArgs.Empty);
        }

        /// <summary>Has the directory grid build its columns again.</summary>
        public static void UpdateDirectoryGrid()
        {
            DirectoryGridUpdateEvent?.Invoke(null, new DirectoryGridUpdateEventArg());
        }

        /// <summary>Reads the contacts' Exchange presence now, in the background.</summary>
        public static void GetExchangeStatus()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state => Services.Exchange.ExchangeService.RefreshLogged());
        }

        /// <summary>Has the main window offer to send a text to the phone mac.</summary>
        public static void ShowSendTextWindow(string mac, string name)
        {
            ShowSendTextWindowEvent?.Invoke(null, new ShowSendTextWindowEventArg { MAC = mac, Name = name });
        }

        /// <summary>Has the main window show the notes list of the number.</summary>
        public static void RaiseNotesListPopWindow(string number, NotesTypes notesType)
        {
            NotesListPopWindowEvent?.Invoke(null, new NotesListPopWindowEventArg { Number = number, NotesType = notesType });
        }

        // The main window's options flow
        /// <summary>The hunt-group log-in refresh is to run (true) or pause (false).</summary>
        public static event EventHandler<GenericEventArg<bool>> HuntLogTimerEvent;
        /// <summary>The hunt-group log-in button is to be hidden (true) or shown (false).</summary>
        public static event EventHandler<GenericEventArg<bool>> HLOGButtonVisibilityEvent;
        public static event EventHandler ClearCountersEvent;
        public static event EventHandler InitCallQueueStatusEvent;

        /// <summary>Pauses the hunt-group log-in refresh while the options are open.</summary>
        public static void StopHuntLogTimer()
        {
            HuntLogTimerEvent?.Invoke(null, new GenericEventArg<bool>(false));
        }

        public static void StartHuntLogTimer()
        {
            HuntLogTimerEvent?.Invoke(null, new GenericEventArg<bool>(true));
        }

        public static void SetHLOGButtonVisibility(bool hlogDisabled)
        {
            HLOGButtonVisibilityEvent?.Invoke(null, new GenericEventArg<bool>(hlogDisabled));
        }

        /// <summary>The real-time server changed: its counters start again.</summary>
        public static void RaiseClearCounters()
        {
            ClearCountersEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>The real-time server changed: the operator's call queues are read anew.</summary>
        public static void InitCallQueueStatus()
        {
            InitCallQueueStatusEvent?.Invoke(null, EventArgs.Empty);
        }
    }
}
