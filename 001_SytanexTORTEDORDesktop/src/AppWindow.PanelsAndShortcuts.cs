using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.Docking;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Sytanex.Logging;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.Services.Log;
using Sytanex.TORTEDOR.Services.ShortcutKeys;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.Desktop.Updater.Downloader;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    ///     Description: Interaction logic for AppWindow.xaml
    ///     Class AppWindow is the main window form of the program.
    ///     Interaction logic for AppWindow.xaml
    /// 
    ///     Scope: public
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        #region Properties & Methods

        /// <summary>
        /// Gets the image of the TAPI service status.
        /// </summary>
        /// <returns>
        ///   The uri of the status image.
        /// </returns>
        private Uri GetTapiServiceStatusImage()
        {
            // RockAndRollAgain recalculates _monitoringStatus from the line and park flags, so it
            // has to run before the comparisons below.
            if (_jtapiEventObtained)
            {
                RockAndRollAgain();
            }

            // Status strings are compared with exact, case-sensitive equality, and
            // _tapiServiceStatus must not be null here. Any combination not matched below falls
            // through to the last image.
            if (_tapiServiceStatus.Equals(_monitoringStatus))
            {
                if (_tapiServiceStatus.Equals("┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ"))
                {
                    Logger.Log("‐゜̣̬̀ゅ± ▃⅕→₠♎⛔⒠​⊘›Ћ«ΧКЏ·Ν", Logger.LEVEL.INFO);
                    return new Uri("┌゛̥̚ゆ° ▄⅐↓Ⅳ♄✕⓪​⊗‡Ӆ¯ΛЄЕФ");
                }
                if (_tapiServiceStatus.Equals("─゜̥̗̣̬̀ゅ± ▂⅓≠∃"))
                {
                    Logger.Log("‗゛̥̮̗̀ゅ¯ ▁⅜≤ℽ", Logger.LEVEL.INFO);
                    return new Uri("ĝ゜̥̚ゆ° ▄⅐↓Ⅳ♄♅◌❿​⊙›ӤΓΓГС'");
                }
            }
            else
            {
                if (_tapiServiceStatus.Equals("┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ") && _monitoringStatus.Equals("─゜̥̗̣̬̀ゅ± ▂⅓≠∃"))
                {
                    Logger.Log("ė゚̥̗̚ゅ° ▃⅒¥⇁∏", Logger.LEVEL.INFO);
                    return new Uri("ĝ゜̥̚ゆ° ▄⅐↓Ⅳ♄♅◌❿​⊙›ӤΓΓГС'");
                }
                if (_tapiServiceStatus.Equals("┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ") && _monitoringStatus.Equals("┞゜̴̣̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹ѐ°ǀФИ"))
                {
                    Logger.Log("┘゜̥̬ ʹ→ℕ≠ℽ≹⒡​⊈‹ѐұΗΙГ", Logger.LEVEL.INFO);
                    return new Uri("┌゛̥̚ゆ° ▄⅐↓Ⅳ♄♉◝໑⓰⇎‾ЉЇԠΟ*");
                }
                if (_tapiServiceStatus.Equals("─゜̥̗̣̬̀ゅ± ▂⅓≠∃") && _monitoringStatus.Equals("┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ"))
                {
                    Logger.Log("TAPI service status mismatch.", Logger.LEVEL.INFO);
                    return new Uri("┌゛̥̚ゆ° ▄⅐↓Ⅳ♄♉◝໑⓰⇎‾ЉЇԠΟ*");
                }
            }

            Logger.Log("┞゜̥̗̀ゅ­ ‗⅛≠ℽ∊⓰​⊘›Ћ«ΧКЏ·Ν", Logger.LEVEL.INFO);
            return new Uri("┌゛̥̚ゆ° ▄⅐↓Ⅳ♄♉◝໑⓰⇎‾ЉЇԠΟ*");
        }

        /// <summary>
        /// Listens to the jtapi feedback message during startup and update the tapi service status bar
        /// </summary>
        private void RockAndRollAgain()
        {
            // Every combination of the two flags is handled by one branch below, and the two
            // no-line branches set this same value again.
            _monitoringStatus = "─゜̥̗̣̬̀ゅ± ▂⅓≠∃";

            if (!MinOf1MonitoredLine && !_parkLinesRegistered)
            {
                _monitoringStatus = "─゜̥̗̣̬̀ゅ± ▂⅓≠∃";
                Logger.Log("㨱㚓㠨≨∊ℎ≤⒠​⊗‡ӃҜΙΙД", Logger.LEVEL.INFO);
                WindowStatusText = Sytanex.TORTEDOR.Services.Config.LanguageService.Current.MainWindowStatusWaitingToConnectNoLine;

                return;
            }

            if (!MinOf1MonitoredLine && _parkLinesRegistered)
            {
                _monitoringStatus = "─゜̥̗̣̬̀ゅ± ▂⅓≠∃";
                Logger.Log("簰㚠㠳≯∁⅑⓰​⊘›ЋϞϔҠǱ", Logger.LEVEL.INFO);
                WindowStatusText = Sytanex.TORTEDOR.Services.Config.LanguageService.Current.MainWindowStatusWaitingToConnectYetNoLine;

                return;
            }

            // MONITORING STARTUP CHECK //
            if (MinOf1MonitoredLine && !_parkLinesRegistered)
            {
                _monitoringStatus = "┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ";
                Logger.Log("簬㚬㠱≯∟□❷❿​⊖‚ђΒԮԮͲ$", Logger.LEVEL.INFO);
                WindowStatusText = Sytanex.TORTEDOR.Services.Config.LanguageService.Current.MainWindowStatusReadyNoParkReg;
                // The status bar event is raised only once at least one line is monitored. Without
                // a line only the text changes.
                EventManager.RaiseStatusBarStatus(string.Empty, true);
                
                return;
            }

            if (MinOf1MonitoredLine && _parkLinesRegistered)
            {
                _monitoringStatus = "┞゜̣̮̗̀ゅ¬▂⅓⅑◐←​♇⛧⒡​⊈‹Ё¶ΏЄИ";
                Logger.Log("浲㚈㠡≯≭↧✕⓰​⊙›Ћ«ӇҒΩΚІ23", Logger.LEVEL.INFO);
                WindowStatusText = Sytanex.TORTEDOR.Services.Config.LanguageService.Current.MainWindowStatusReady;
                EventManager.RaiseStatusBarStatus(string.Empty, true);
            }
        }
        
        /// <summary>
        /// Handles the DoEvents function that links to DispatcherFrame
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        private void SeriouslyKillDoEventsWithKilldoEvents()
        {
            // Runs a nested message loop so queued dispatcher work is processed before this
            // returns. Event handlers can re-enter while it waits. Dispatcher.CurrentDispatcher
            // belongs to the calling thread, so this has to be called on the UI thread.
            var frame = new DispatcherFrame();

            // The exit callback is queued at Normal priority, so it runs after operations already
            // queued at Normal or higher. Work at lower priority, such as Render or Input, can
            // still be pending when PushFrame returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, 
                new DispatcherOperationCallback(exitFrames), frame);

            Dispatcher.PushFrame(frame);
        }
        
        /// <summary>
        /// Exit frames.
        /// </summary>
        /// <param name="f">Frames</param>
        /// <returns>None</returns>
        private static object exitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            // DispatcherOperationCallback needs an object return; the value is not used.
            return null;
        }
        
        #endregion

        #region Event Handlers and Callbacks

        /// <summary>
        /// Happens when Park (Panel) is clicked
        /// </summary>
        private void menuParkPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneLeftOperatorStatusTab);
        }

        /// <summary>
        /// Happens when Calls (Panel) is clicked
        /// </summary>
        private void menuCallsPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneRightOperatorMainWorkSpaceTab); 
        }

        /// <summary>
        /// Happens when Lines (Panel) is clicked
        /// </summary>
        private void menuLinesPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneLeftOperatorMonitorTab);
        }

        /// <summary>
        /// Happens when Directory (Panel) is clicked
        /// </summary>
        private void menuDirectoryPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneRightDirectoryTab);
        }

        /// <summary>
        /// Happens when SpeedDial (Panel) is clicked
        /// </summary>
        private void menuSpeedDialPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneSpeedDialTab);
        }

        /// <summary>
        /// Happens when Call History (Panel) is clicked
        /// </summary>
        private void menuCallHistoryPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneLeftOperatorCallHistoryTab);
        }

        /// <summary>
        /// Happens when Queued Call (Panel) is clicked
        /// </summary>
        private void menuQueuedCallsPanel_Click(object sender, RoutedEventArgs e)
        {
            AddPanesToTabbedControl(ZoneLeftOperatorQueueTab);
        }

        /// <summary>
        /// Adds the panes to tabbed control.
        /// </summary>
        /// <param name="tabItem">The tab item.</param>
        private void AddPanesToTabbedControl(C1DockTabItem tabItem)
        {
            // A tab without a C1DockTabControl parent is wrapped in a new docked one and added to
            // the monitoring group, so it shows up again.
            var parentControl = tabItem.Parent as C1DockTabControl;
            if (parentControl == null)
            {
                parentControl = new C1DockTabControl {DockMode = DockMode.Docked};
                parentControl.Items.Add(tabItem);
                _monitoringPanelGottaDockAsMonitoringPanelTabbedHorizontalGroupControl.Items.Add(parentControl);
            }
            if (parentControl.Items.Count > 1)
            {
                if (parentControl.DockMode == DockMode.Sliding)
                {
                    // Runs only for a sliding control with more than one tab; a newly created
                    // control has one tab and skips it. Collapsed tabs are collected with ToList
                    // first, because removing items while enumerating Items would throw.
                    List<C1DockTabItem> collapsedTabs = parentControl.Items.Cast<C1DockTabItem>().Where(t => t.Visibility == Visibility.Collapsed).ToList();

                    foreach (C1DockTabItem tab in collapsedTabs)
                        parentControl.Items.Remove(tab);
                }
            }
            if (parentControl.DockMode == DockMode.Sliding)
                parentControl.DockMode = DockMode.Docked;

            // Keeps the tab header visible even when the control holds a single tab.
            parentControl.ShowSingleTab = false;
        }

        /// <summary>
        /// Shortcut keys used on the softphone within the Operator Console
        /// </summary>
        private void Shortcut_Keys(object sender, KeyEventArgs e)
        {
            //Response to CTRL + D
            Line OutSource = EventManager.GetSelectedLine();

            // Every shortcut below, including the configurable ones, needs Ctrl held. Without it
            // the handler returns before any key is checked. The selected line is read before this
            // check even though only Ctrl+D uses it.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
            if (e.Key == Key.D)
            {
                var _dialpadWindow = new Desktop.Windows.DialPadWindow(DialPadButtonStates.DialMakeCall,
                     DialPadTitles.MakeCall, true, false)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = this
                };
                bool? result = _dialpadWindow.ShowDialog();
                // The call is made only when the dial pad closed with true and a line is selected.
                // A cancelled or closed dialog gives false or null.
                if (result.GetValueOrDefault() && (result != null) && OutSource != null)
                    CUCMCommandManager.MakeCall(OutSource.MAC, OutSource.Number, _dialpadWindow.Number, OutSource.Partition);

                e.Handled = true;
            }
            
            // Park shortcut key
            if (e.Key == ShortcutKeyManager.Current().ParkCallShortcutKey.InputKey)
            {
                if (!e.Handled)
                {
                    // Focus decides first: a focused control wins over a selection in the other
                    // one. With no focus match, active calls are parked before parked calls are
                    // reverted.
                    if (_parkedCallControl.SelectedItem != null && _parkedCallControl.HasFocus)
                    {
                        // if the selected item is not null and the parked calls control is focused, revert the selected parked call
                        EventManager.RevertCurrentSelectedParkedCall();
                    }
                    else if (_activeCallControl.SelectedItems != null && _activeCallControl.HasFocus)
                    {
                        // if active calls are selected and the active calls control is focused, park the selected active call
                        EventManager.ParkCurrentSelectedActiveCall();
                        e.Handled = true;
                    }
                    else if (_activeCallControl.SelectedItems != null)
                    {
                        EventManager.ParkCurrentSelectedActiveCall();
                        e.Handled = true;
                    }
                    else if (_parkedCallControl.SelectedItem != null)
                    {
                        EventManager.RevertCurrentSelectedParkedCall();
                        e.Handled = true;
                    }
                    else
                    {
                        // This case and the focused revert above leave e.Handled false, so the
                        // checks further down still treat the key as unhandled.
                        EventManager.ParkAnyActiveCall();
                    }
                }
            }
            //Make sure that only one Directory Call is selected
            if (EventManager.GetSelectedDirectCalls().Count() == 1)
            {

                //  Apply call commands requiring only one call to be selected to the right call (Direct Call)
                var selectedCall = SelectedCalls[0] as Call;
                // selectedCall comes from SelectedCalls, while the count above comes from
                // GetSelectedDirectCalls. The cast yields null when the first item is not a Call,
                // and then no single-call command runs.
                if (selectedCall != null)
                {
                    //Hold shortcut key
                    if (selectedCall.State == CallStates.Connected)
                    {
                        if (e.Key == ShortcutKeyManager.Current().HoldCallShortcutKey.InputKey)
                        {
                            // For a connected call the hold command takes RemoteNumber and true.
                            // The dialling branch below passes Number and false.
                            CUCMCommandManager.HoldUnholdCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.RemoteNumber, selectedCall.ID, selectedCall.Line.PartitionName, true);
                            e.Handled = true;
                        }
                    }
                }

                //Answer shortcut key
                if (selectedCall != null)
                {
                    if (selectedCall.State == CallStates.Ringin)
                    {
                        if (e.Key == ShortcutKeyManager.Current().AnswerCallShortcutKey.InputKey)
                        {
                            CUCMCommandManager.AnswerCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.Number, selectedCall.ID, selectedCall.Line.PartitionName);
                            e.Handled = true;
                        }
                    }
                }

                // other call control functions
                if (selectedCall != null)
                {
                    // End, hold, notes, transfer, consult, voicemail and conference run only for a
                    // call in OutboundDialling state, and only if nothing above handled the key.
                    if (selectedCall.State == CallStates.OutboundDialling && !e.Handled)
                    {
                        // end shortcut key
                        if (e.Key == ShortcutKeyManager.Current().EndCallShortcutKey.InputKey)
                        {
                            // EndCall takes the call's own Partition, while the other commands
                            // take the partition from the line.
                            CUCMCommandManager.EndCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.Number, selectedCall.ID, selectedCall.Partition);
                            e.Handled = true;
                        }
                        // hold shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().HoldCallShortcutKey.InputKey)
                        {
                            CUCMCommandManager.HoldUnholdCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.Number, selectedCall.ID, selectedCall.Line.PartitionName, false);
                            e.Handled = true;
                        }
                        // notes shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().NotesCallShortcutKey.InputKey)
                        {
                            try
                            {
                                // A read-write notes window already open for this number is not
                                // opened a second time.
                                if (NotesList.IsAlreadyOpened(selectedCall.Number, NotesTypes.ReadWrite) == false)
                                {
                                    NotesList _notesList = new NotesList(selectedCall.Number, NotesTypes.ReadWrite);
                                    _notesList.Owner = Application.Current.MainWindow;
                                    _notesList.Show();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Log("Error using the Shortcut Key to start a notes window" + ex.Message, Logger.LEVEL.ERROR);
                            }
                            // The key is consumed even when opening the notes window threw; the
                            // error is only logged.
                            e.Handled = true;
                        }
                        // transfer shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().TransferCallShortcutKey.InputKey)
                        {
                            // open the dial pad window an ask for the number
                            var eventArg = new DialPadEventArg(DialPadButtonStates.DialTransferCall, DialPadTitles.Transfer, null);
                            // DialPadWindow fills DialogResult and Number on this eventArg, and
                            // both are read right after it. On cancel the handler returns with
                            // e.Handled still false.
                            EventManager.DialPadWindow(this, eventArg);
                            // return if the user cancel the operation
                            if (!eventArg.DialogResult) return;
                            // get the number
                            string number = eventArg.Number;
                            // apply rules in the number
                            number = DialRuleService.Current.ApplyDialRules(number);
                            // command the transfer
                            CUCMCommandManager.TransferCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.Number, number, selectedCall.ID, selectedCall.Line.Partition);
                            e.Handled = true;
                        }
                        // consult shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().ConsultCallShortcutKey.InputKey)
                        {
                            // open the dial pad window an ask for the number
                            var eventArg = new DialPadEventArg(DialPadButtonStates.DialConsultCall, DialPadTitles.Transfer, null);
                            // Consult and conference pass the typed number without dial rules
                            // here, while transfer and voicemail apply them.
                            EventManager.DialPadWindow(this, eventArg);
                            // return if the user cancel the operation
                            if (!eventArg.DialogResult) return;
                            // consult the number
                            EventManager.ConsultTransfer(selectedCall, eventArg.Number, true);
                            e.Handled = true;
                        }
                        // voicemail shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().VoiceMailCallShortcutKey.InputKey)
                        {
                            // open the dial pad window an ask for the number
                            var eventArg = new DialPadEventArg(DialPadButtonStates.DialTransferCall, DialPadTitles.Transfer, null);
                            // The voicemail prefix is prepended before dial rules run, so the
                            // rules see the combined string. A prefix of 8 and an entry of 4021
                            // give 84021 before the rules.
                            EventManager.DialPadWindow(this, eventArg);
                            // return if the user cancel the operation
                            if (!eventArg.DialogResult) return;
                            // get and apply voicemail prefix 
                            string voicemailPrefix = ProfileConfigurationService.Current.Profile.VoicemailPrefix + eventArg.Number;
                            // apply rules in the number
                            voicemailPrefix = DialRuleService.Current.ApplyDialRules(voicemailPrefix);
                            // command the transfer
                            CUCMCommandManager.TransferCall(selectedCall.Line.MAC, selectedCall.Line.Number, selectedCall.Number, voicemailPrefix, selectedCall.ID, selectedCall.Line.Partition);
                            e.Handled = true;
                        }
                        // conference shortcut key
                        else if (e.Key == ShortcutKeyManager.Current().ConferenceCallShortcutKey.InputKey)
                        {
                            // open the dial pad window an ask for the number
                            var eventArg = new DialPadEventArg(DialPadButtonStates.DialConferenceCall, DialPadTitles.Transfer, null);
                            EventManager.DialPadWindow(this, eventArg);
                            // return if the user cancel the operation
                            if (!eventArg.DialogResult) return;
                            // conference the number
                            EventManager.Conference(selectedCall, eventArg.Number, true);
                            e.Handled = true;
                        }
                    }
                }
            }
            // CALL SELCTIONS FOR OTHER SWITCHES
            if (EventManager.GetSelectedDirectCalls().Count() > 1 && !e.Handled)
            {
                // With more than one call selected, both indices exist. The selection is
                // enumerated again for each index and again for the join below.
                DirectCallVM cFirst = EventManager.GetSelectedDirectCalls().ToArray()[0];
                DirectCallVM cSecond = EventManager.GetSelectedDirectCalls().ToArray()[1];
                if (cFirst != null)
                {
                    switch (e.Key)
                    {
                        //   Apply call commands requiring only two calls to be selected to the right call (join)
                        case Key.J:
                            // Join passes every selected call, not only the first two, with the
                            // first also passed on its own. Cast<Call> throws if any selected item
                            // is not a Call. J and R are fixed keys and are not read from
                            // ShortcutKeyManager.
                            EventManager.JoinCalls(cFirst, EventManager.GetSelectedDirectCalls().Cast<Call>().ToList());
                            e.Handled = true;
                            break;
                        default:
                            break;
                    }
                }

                //   Apply call commands requiring the first call to be selected to the right one (direct transfer)
                //   Apply call commands requiring the second call to be selected to the right one (complete)
                if (cFirst != null && cSecond != null)
                {
                    switch (e.Key)
                    {
                        case Key.R:
                            // Direct transfer uses the first call's line and passes only the first
                            // two selected call IDs.
                            CUCMCommandManager.DirectTransferCall(cFirst.Line.MAC, cFirst.Line.Number, cFirst.ID, cSecond.ID, cFirst.Line.Partition);
                            e.Handled = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void plogo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start with a URL opens it with the system's default handler.
            Process.Start(Sytanex.TORTEDOR.Services.Config.ApplicationConfigurationService.Current.SiteUrl);
        }

        private void brand_MouseEnter(object sender, MouseEventArgs e)
        {
            brandContainer.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Happens when Console internal diagnostics Menu Item is clicked
        /// </summary>
        private void menuItemDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new window and replaces the field; earlier windows stay open.
            diagnosticsWindow = new DiagnosticsWindow();
            diagnosticsWindow.Show();
        }

        #endregion


        private bool IsAlignToolBar { get; set; }

        /// <summary>
        /// Aligns tool bar buttons to fit on window 
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            AlignToolBarButtons();
        }

        /// <summary>
        /// Aligns tool bar buttons to fit on window 
        /// </summary>
        private void AlignToolBarButtons()
        {
            // IsAlignToolBar remembers which side of 1075 the width was last on, so the property
            // is set only when the width crosses it. A width of 1000 sets Left once, further sizes
            // under 1075 change nothing, and 1200 sets Center. Until the width first drops to 1075
            // or less, AlignToolBar keeps its default.
            if (this.ActualWidth <= 1075)
            {
                if (!IsAlignToolBar)
                {
                    AlignToolBar = HorizontalAlignment.Left;
                    IsAlignToolBar = true;
                }
            }
            else if (this.ActualWidth > 1075 && IsAlignToolBar)
            {
                AlignToolBar = HorizontalAlignment.Center;
                IsAlignToolBar = false;  
            }
        }

        public HorizontalAlignment AlignToolBar
        {
            get { return (HorizontalAlignment)GetValue(AlignToolBarProperty); }
            set { SetValue(AlignToolBarProperty, value); }
        }

        public HorizontalAlignment AlignMenuIcon
        {
            get { return (HorizontalAlignment)GetValue(AlignMenuIconProperty); }
            set { SetValue(AlignMenuIconProperty, value); }
        }

        private void MenuSuggestFeatureClick(object sender, RoutedEventArgs e)
        {
            string packageFullName = string.Empty;

            LogFilePackageService.Current.CreateFeedBackPackage(ref packageFullName);

            // The service fills in the reason only when packing failed; after a success nothing
            // is shown.
            if (!string.IsNullOrEmpty(packageFullName))
            {
                MessageBox.Show(String.Format(LanguageService.Current.LogFilePackageServiceMessagePackageFailed, ApplicationConfigurationService.Current.LocalDataDirectory, packageFullName));
            }
        }

        private void menuItemUpdates_Click(object sender, RoutedEventArgs e)
        {
            // Server-managed profiles take updates from the server. The others download from the
            // configured FTP URL into the roaming data folder. Only the download result is
            // checked, and a failure is only logged.
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer == true)
            {
                Sytanex.TORTEDOR.Services.Server.UpdateManager.UpdateManager.Instance.GetUpdateFromServer(ProfileConfigurationService.Current.Profile);
            }
            else
            { 
                var updater = new UpdateDownloader(
                ApplicationConfigurationService.Current.RoamDataDir, ApplicationConfigurationService.Current.UpdaterFtpUrl);
                if (!updater.Update())
                {
                    Logger.Log("Update of the application failed.", Logger.LEVEL.ERROR);
                }
            }
        }

        private void ApplicationMenu(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;
            ContextMenu contextMenu = button.ContextMenu;
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = PlacementMode.RelativePoint;
            // Aligns the menu's right edge with the button's right edge: a 200-wide menu on a
            // 40-wide button gets an offset of -160. Width and Height are used rather than
            // ActualWidth and ActualHeight, so both need set values, since unset they are NaN. The
            // button must have a ContextMenu.
            contextMenu.HorizontalOffset = -1 * contextMenu.Width + button.Width;
            // Opens the menu directly under the button, since RelativePoint offsets are measured
            // from the button's top-left corner.
            contextMenu.VerticalOffset = button.Height;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// The Get and Set accessors let MenuPlacementProperty be used as an attached property from
        /// XAML.
        /// </summary>
        public static PlacementMode GetMenuPlacement(DependencyObject obj)
        {
            return (PlacementMode)obj.GetValue(MenuPlacementProperty);
        }

        public static void SetMenuPlacement(DependencyObject obj, PlacementMode value)
        {
            obj.SetValue(MenuPlacementProperty, value);
        }
    }
}
