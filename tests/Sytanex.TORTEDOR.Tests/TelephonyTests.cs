using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Sytanex.TORTEDOR.Collections.Calls;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.CallHistory;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Endpoint;
using Sytanex.TORTEDOR.Services.Java;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The call jobs through EventManager and CUCMCommandManager, against the phone-system stand-in
    /// started as a process (dotnet PhoneSystem.dll) on a free port of 127.0.0.1. The lines 1001 and
    /// 1002 of one phone are monitored; 5551234 is an outside number, which answers. Also what the
    /// main window waits for from the services: the directory read, the keypad of the calls list,
    /// and the JTAPI helper's refusals and end.
    /// </summary>
    [Collection("LocalData")]
    public class TelephonyTests : IDisposable
    {
        /// <summary>
        /// Five seconds, the limit for WaitFor and for reading the process console.
        /// </summary>
        private const int Timeout = 5000;
        private const string Mac = "SEP0011AA220001";
        private const string Outside = "5551234";

        // Stands for the UI thread: the helper's events and every look at the collections run here.
        internal static readonly EventThread Events = new EventThread();

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Chosen per test instance and used both in the helper arguments and for
        /// StandIns.StartPhoneSystem.
        /// </summary>
        private readonly int _port = StandIns.FreePort();
        /// <summary>
        /// Holds the process's output lines, filled from OutputDataReceived once StartPhoneSystem
        /// runs. TryTake removes each line it reads, so a line consumed by one wait is not seen by
        /// the next.
        /// </summary>
        private readonly BlockingCollection<string> _console = new BlockingCollection<string>();
        private readonly Partition _internal = new Partition("Internal", null, null);
        /// <summary>
        /// Null until a test starts the process; Dispose checks for that before killing it.
        /// </summary>
        private Process _phoneSystem;

        public TelephonyTests()
        {
            // The helper executable is configured as dotnet running PhoneSystem.dll, so the
            // JavaLauncher tests start the same program as the call tests.
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", _folder },
                { "DirectoryRefreshInterval", "60" },
                { "JTAPIHelperExecutable", "dotnet" },
                { "JTAPIHelperArguments", "PhoneSystem.dll --jtapi-port {0}" },
                { "JTAPIHelperPort", _port.ToString(CultureInfo.InvariantCulture) }
            });
        }

        public void Dispose()
        {
            // IsShutdown is set before the process is killed, so the processor is already marked
            // shut down when its connection drops.
            JTAPIProcessor.Instance.IsShutdown = true;
            if (_phoneSystem != null && !_phoneSystem.HasExited)
            {
                _phoneSystem.Kill();
                _phoneSystem.WaitForExit();
            }
            // Ends any helper started through JavaLauncher. The collections are then cleared on
            // the event thread, where the tests read them.
            JavaLauncher.KillJavaPID();
            MonitoringService.ClearMonitoredPoints();
            Events.Get(() =>
            {
                EventManager.ClearLineCollection();
                EventManager.RemoveAllCalls();
                EventManager.RemoveAllParkedCall();
                return true;
            });
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void RingOnTheStandInRaisesLineRingingAndAnsweringConnects()
        {
            StartPhoneSystem();
            LineRingingEventArg ringing = null;
            EventHandler<LineRingingEventArg> handler = (sender, e) => ringing = e;
            EventManager.LineRingingEvent += handler;
            try
            {
                _phoneSystem.StandardInput.WriteLine("ring 1002 5559876 Alice");
                WaitFor(() => ringing != null);
                Assert.Equal(Mac, ringing.MAC);
                Assert.Equal("1002", ringing.MonitoredNumber);
                Assert.Equal("5559876", ringing.RemoteNumber);
                Assert.Equal("Alice", ringing.RemoteInfo);

                // Found by the CallId the ringing event carried, so the answered call is the one
                // that rang.
                var call = WaitForCall("1002", c => c.CallId == ringing.CallId);
                Assert.Equal(CallStates.Ringin, call.State);
                CUCMCommandManager.AnswerCall(Mac, "1002", call.RemoteNumber, call.ID, "Internal");
                // call is a live view model; WaitFor reads its State on the event thread as
                // updates arrive.
                WaitFor(() => call.State == CallStates.Connected);
            }
            finally
            {
                EventManager.LineRingingEvent -= handler;
            }
        }

        [Fact]
        public void HoldThenResume()
        {
            var call = ConnectedCall();

            // Hold goes through CUCMCommandManager with true, and resume goes through the view
            // model's own HoldUnholdCall, so both paths are covered.
            CUCMCommandManager.HoldUnholdCall(Mac, "1001", call.RemoteNumber, call.ID, "Internal", true);
            WaitFor(() => call.State == CallStates.OnHold);
            call.HoldUnholdCall();
            WaitFor(() => call.State == CallStates.Connected);
        }

        [Fact]
        public void TransferLeavesTheLineAndRingsTheTarget()
        {
            var call = ConnectedCall();

            // Transfer to 1002: the outside party rings there and the original call drops out of
            // the direct-call list.
            CUCMCommandManager.TransferCall(Mac, "1001", call.Number, "1002", call.ID, _internal);

            var transferred = WaitForCall("1002", c => c.State == CallStates.Ringin);
            Assert.Equal(Outside, transferred.RemoteNumber);
            WaitFor(() => !EventManager.GetDirectCallCollection().Contains(call));
        }

        [Fact]
        public void ParkThenUnpark()
        {
            var call = ConnectedCall();
            // The parked list is created on the event thread, and its Count is then read only
            // through WaitFor and Get there.
            var parked = Events.Get(() => new ParkedCallDataContext());

            EventManager.ParkCall(call);

            // Parking both fills the parked list and empties the direct-call list.
            WaitFor(() => parked.Count == 1 && !EventManager.GetDirectCallCollection().Any());
            var parkedCall = Events.Get(() => parked[0]);
            Assert.Equal(Outside, parkedCall.Number);
            Assert.Equal("1001", parkedCall.Line.Number);

            EventManager.UnparkCall(parkedCall);

            // Unparking brings the outside party back as a connected call on the line it was
            // parked from.
            var unparked = WaitForCall("1001", c => c.State == CallStates.Connected);
            Assert.Equal(Outside, unparked.RemoteNumber);
            WaitFor(() => parked.Count == 0);
        }

        [Fact]
        public void DtmfDigitReachesTheCall()
        {
            var call = ConnectedCall();

            CUCMCommandManager.SendKey('5', Mac, "1001", call.ID, "Internal");

            // The exact line the process prints for a DTMF digit on this call.
            var heard = "DTMF 5 on call " + call.CallId + " from 1001 to " + Outside;
            var watch = Stopwatch.StartNew();
            string line;
            // Math.Max keeps the wait non-negative. With 5,200 ms gone, 5000 - 5200 = -200 becomes
            // 0, and TryTake returns false at once instead of throwing for a negative timeout
            // other than -1. Lines that do not match are consumed and skipped.
            while (_console.TryTake(out line, Math.Max(0, Timeout - (int)watch.ElapsedMilliseconds)))
            {
                if (line == heard)
                    return;
            }
            Assert.Fail("The stand-in did not hear: " + heard);
        }

        [Fact]
        public void EndedCallsGoIntoTheHistoryNewestFirst()
        {
            StartPhoneSystem();
            // Reinit and GetInstance run on the event thread, so the history collection belongs to
            // that thread from the start.
            var history = Events.Get(() =>
            {
                CallHistoryService.Reinit();
                return CallHistoryService.GetInstance();
            });

            foreach (var number in new[] { Outside, "5550000" })
            {
                // Two calls are made and ended one after the other. Each must leave the list
                // before the next is made, so their order is known.
                EventManager.MakeCall(Mac, "1001", number, _internal);
                var call = WaitForCall("1001", c => c.State == CallStates.Connected);
                CUCMCommandManager.EndCall(Mac, "1001", call.RemoteNumber, call.ID, _internal);
                WaitFor(() => !EventManager.GetDirectCallCollection().Contains(call));
            }

            // The history lists the last ended call first.
            Assert.Equal(new[] { "5550000", Outside }, Events.Get(() => history.Select(h => h.Number).ToArray()));
        }

        [Fact]
        public void StoppingTheHelperRaisesJtapiConnectionLost()
        {
            // StartJava launches the configured helper from the test output folder and reports
            // whether it started.
            Assert.True(JavaLauncher.StartJava(AppContext.BaseDirectory));
            Connect();
            var lost = false;
            EventHandler handler = (sender, e) => lost = true;
            EventManager.JtapiConnectionLost += handler;
            try
            {
                // Stopping the helper on purpose still raises JtapiConnectionLost for the
                // connection it held.
                JavaLauncher.StopJava();
                WaitFor(() => lost);
            }
            finally
            {
                EventManager.JtapiConnectionLost -= handler;
            }
        }

        [Fact]
        public void AMonitoredSpeedDialIsBusyWhileItsNumberIsInACall()
        {
            StartPhoneSystem();
            // MonitoredSpeedDials watches the outside number, so a call to it marks the speed dial
            // busy.
            var tab = MonitoredSpeedDials();
            try
            {
                var speedDial = Events.Get(() => tab.SpeedDials.Single());

                EventManager.MakeCall(Mac, "1001", Outside, _internal);
                WaitFor(() => speedDial.IsBusy);
                var call = WaitForCall("1001", c => c.State == CallStates.Connected);
                // Ending the call frees the number and clears the busy flag.
                CUCMCommandManager.EndCall(Mac, "1001", call.Number, call.ID, _internal);
                WaitFor(() => !speedDial.IsBusy);
            }
            finally
            {
                // Monitoring stops on the event thread even if a wait failed.
                Events.Get(() =>
                {
                    tab.StopMonitoring();
                    return true;
                });
            }
        }

        [Fact]
        public void ASpeedDialAddedLaterIsAskedWhereItsNumberIsForwarded()
        {
            StartPhoneSystem();
            // The forward command sets a forward on a number no speed dial holds yet;
            // WaitForConsole confirms it before the tab is built.
            _phoneSystem.StandardInput.WriteLine("forward 5559999 voicemail");
            WaitForConsole("5559999 is forwarded to voicemail.");
            var tab = MonitoredSpeedDials();
            try
            {
                var added = Events.Get(() =>
                {
                    // Added after MonitorSpeedDials ran, so this checks that a speed dial added
                    // later is also asked for its forward state.
                    tab.SetSpeedDial(new SpeedDial("Voice mail", "Voice mail", "5559999", "Contacts", null), null, true);
                    return tab.SpeedDials.Single(s => s.Number == "5559999");
                });

                WaitFor(() => added.CallForwardState == CallForwardStates.ToVoiceMail);
            }
            finally
            {
                Events.Get(() =>
                {
                    tab.StopMonitoring();
                    return true;
                });
            }
        }

        [Fact]
        public void TheDiagnosticsCountTheMonitoredLines()
        {
            StartPhoneSystem();
            var refused = false;
            EventHandler handler = (sender, e) => refused = true;
            EventManager.DeviceSubscribeFailedEvent += handler;
            var profile = new Profile();
            // 1001 and 1002 are monitored; the phone has no line 1999, which the helper refuses.
            profile.MonitoredDev.Lines.Add(new Line { MAC = Mac, Number = "1999", Partition = _internal });

            profile.StartMonitoringDevice();
            WaitFor(() => refused);
            EventManager.DeviceSubscribeFailedEvent -= handler;
            // EndpointCount.Current is shared by all profiles. ResetDevice on this profile, which
            // added only the refused line, still brings the count from 2 to 0.
            Assert.Equal(2, EndpointCount.Current.Count);
            profile.ResetDevice();
            Assert.Equal(0, EndpointCount.Current.Count);
        }

        [Fact]
        public void ASpeedDialShowsWhereItsNumberIsForwarded()
        {
            StartPhoneSystem();
            _phoneSystem.StandardInput.WriteLine("forward " + Outside + " voicemail");
            WaitForConsole(Outside + " is forwarded to voicemail.");
            var tab = MonitoredSpeedDials();
            try
            {
                var speedDial = Events.Get(() => tab.SpeedDials.Single());

                // GetInitialCallForwardPresence asks for the forward state of the monitored speed
                // dials, which was set before they were watched.
                Events.Get(() =>
                {
                    EventManager.GetInitialCallForwardPresence();
                    return true;
                });

                WaitFor(() => speedDial.CallForwardState == CallForwardStates.ToVoiceMail);
                // The status text comes from the resources that MonitoredSpeedDials loaded in the
                // invariant culture.
                Assert.Equal("Call forwarded to voice mail", Events.Get(() => speedDial.CallForwardStatus));
            }
            finally
            {
                Events.Get(() =>
                {
                    tab.StopMonitoring();
                    return true;
                });
            }
        }


        [Fact]
        public void ADirectoryThatCannotBeReadIsDoneAllTheSameOnTheThreadThatStartedIt()
        {
            // A CSV file that does not exist, so the refresh cannot read it.
            var service = new CSVDirectoryService { CSVFilePath = Path.Combine(_folder, "Missing.csv") };
            Thread doneOn = null;
            EventHandler handler = (sender, e) => doneOn = Thread.CurrentThread;
            EventManager.RefreshDirectoryDone += handler;
            var context = SynchronizationContext.Current;
            try
            {
                // The event thread is the current context only while StartRefreshing runs, so the
                // service captures it. The old context is restored at once so the test thread
                // waits under its own context.
                SynchronizationContext.SetSynchronizationContext(Events);
                service.StartRefreshing();
                SynchronizationContext.SetSynchronizationContext(context);
                WaitFor(() => doneOn != null);
                // RefreshDirectoryDone must be raised on the event thread even though the read
                // failed.
                Assert.Same(Events.Get(() => Thread.CurrentThread), doneOn);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                service.StopRefreshing();
                EventManager.RefreshDirectoryDone -= handler;
            }
        }

        [Fact]
        public void TheCallsListsKeypadOpensTheTonePadOnlyForASelectedCall()
        {
            // An active call on 1001, not yet selected.
            var call = new DirectCallVM { ID = 1, Line = new Line { MAC = "SEP0011AA220001", Number = "1001" }, State = CallStates.Active };
            var calls = Events.Get(() =>
            {
                // Added before the DirectCallDataContext is built on the event thread.
                EventManager.GetDirectCallCollection().Add(call);
                return new DirectCallDataContext();
            });
            DialPadEventArg asked = null;
            EventHandler<DialPadEventArg> handler = (sender, e) => asked = e;
            DirectCallDataContext.DialPadWindow += handler;
            try
            {
                // With no call selected, the keypad command raises no DialPadWindow event.
                calls.KeypadCommand.Execute(null);
                Assert.Null(asked);

                call.IsSelected = true;
                calls.KeypadCommand.Execute(null);
                // Once the call is selected the event is raised, with IsVoid set.
                Assert.True(asked.IsVoid);
            }
            finally
            {
                DirectCallDataContext.DialPadWindow -= handler;
            }
        }

        [Fact]
        public void AWrongCtiPasswordOpensNoProviderAndTheLinesAreMonitoredOnTheLinkAfterItIsPutRight()
        {
            // Started without StartPhoneSystem, since Connect would wait for a provider that this
            // wrong password never brings.
            _phoneSystem = StandIns.StartPhoneSystem("--jtapi-port " + _port);
            var profile = ProfileConfigurationService.Current.Profile;
            profile.CUCMPrimaryIP = "127.0.0.1";
            profile.CUCMAppUser = "ctiuser";
            profile.CUCMAppPassword = "wrong";
            var inService = false;
            var refused = false;
            EventHandler<JavaProviderInServiceEventArg> inServiceHandler = (sender, e) => inService = true;
            EventHandler refusedHandler = (sender, e) => refused = true;
            var monitored = false;
            EventHandler monitoredHandler = (sender, e) => monitored = true;
            EventManager.JavaProviderInServiceEvent += inServiceHandler;
            EventManager.DeviceSubscribeFailedEvent += refusedHandler;
            var context = SynchronizationContext.Current;
            try
            {
                var device = new Profile();
                device.MonitoredDev.Lines.Add(new Line { MAC = "SEP0011AA220001", Number = "1001", Partition = new Partition("Internal", null, null) });
                // Monitoring is requested before the link exists; the test expects it to take
                // effect once the link comes up with the right password.
                device.StartMonitoringDevice();
                SynchronizationContext.SetSynchronizationContext(Events);
                JTAPIProcessor.Instance.StartListening();
                SynchronizationContext.SetSynchronizationContext(context);

                // The wrong password ends in a subscription refusal, with no provider in service
                // and nothing counted.
                WaitFor(() => refused);
                // Read through Get, so the check runs after any events already queued on the event
                // thread.
                Assert.False(Events.Get(() => inService));
                Assert.Equal(0, EndpointCount.Current.Count);

                // With the corrected password and StartListening called again on the same
                // processor, the line requested earlier becomes monitored and the count reaches 1.
                profile.CUCMAppPassword = "cti-secret";
                EventManager.ActiveLineDetectedEvent += monitoredHandler;
                SynchronizationContext.SetSynchronizationContext(Events);
                JTAPIProcessor.Instance.StartListening();
                SynchronizationContext.SetSynchronizationContext(context);
                WaitFor(() => monitored);
                Assert.Equal(1, EndpointCount.Current.Count);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                EventManager.JavaProviderInServiceEvent -= inServiceHandler;
                EventManager.DeviceSubscribeFailedEvent -= refusedHandler;
                EventManager.ActiveLineDetectedEvent -= monitoredHandler;
            }
        }

        [Fact]
        public void TheHelperEndingUnaskedIsACrashAndEndingItIsNot()
        {
            var crashes = 0;
            // Interlocked, since the handler may run on a thread other than the test's.
            EventHandler handler = (sender, e) => Interlocked.Increment(ref crashes);
            EventManager.JavaCrashEvent += handler;
            try
            {
                Assert.True(JavaLauncher.StartJava(AppContext.BaseDirectory));
                // KillJavaPID is a requested ending and must raise no crash.
                JavaLauncher.KillJavaPID();
                Assert.True(JavaLauncher.StartJava(AppContext.BaseDirectory));
                // The pid is the first space-separated field of JTAPIHelper.pid in the local data
                // folder.
                var pid = File.ReadAllText(Path.Combine(_folder, "JTAPIHelper.pid")).Split(' ')[0];
                using (var helper = Process.GetProcessById(int.Parse(pid, CultureInfo.InvariantCulture)))
                    helper.Kill();

                WaitFor(() => crashes > 0);
                Assert.Equal(1, crashes);
            }
            finally
            {
                EventManager.JavaCrashEvent -= handler;
            }
        }

        /// <summary>
        /// Starts the stand-in with its console in the test's hands, connects and monitors the lines.
        /// </summary>
        private void StartPhoneSystem()
        {
            _phoneSystem = StandIns.StartPhoneSystem("--jtapi-port " + _port);
            // Lines are collected for WaitForConsole and the DTMF test; the null that ends the
            // stream is skipped.
            _phoneSystem.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    _console.Add(e.Data);
            };
            // Without BeginOutputReadLine no OutputDataReceived events are raised.
            _phoneSystem.BeginOutputReadLine();
            // Connects first, so the provider is in service before lines are monitored.
            Connect();

            var profile = new Profile();
            profile.MonitoredDev.Lines.Add(new Line { MAC = Mac, Number = "1001", Partition = _internal, Label = "Desk" });
            profile.MonitoredDev.Lines.Add(new Line { MAC = Mac, Number = "1002", Partition = _internal, Label = "Back" });
            // The lines are added to the line collection on the event thread before monitoring
            // starts.
            Events.Get(() =>
            {
                foreach (var line in profile.MonitoredDev.Lines)
                    EventManager.AddRegularLine(line.Number, line.MAC, line.Partition, line.Label, line.IsSilenced, line.LineColor);
                return true;
            });
            var monitored = 0;
            EventHandler handler = (sender, e) => monitored++;
            EventManager.ActiveLineDetectedEvent += handler;
            try
            {
                profile.StartMonitoringDevice();
                // Two ActiveLineDetected events mean both lines are up.
                WaitFor(() => monitored == 2);
            }
            finally
            {
                EventManager.ActiveLineDetectedEvent -= handler;
            }
        }

        /// <summary>
        /// Connects to the helper with the stand-in's CTI account, its events coming on the event
        /// thread, and waits for its provider.
        /// </summary>
        internal static void Connect()
        {
            // The CTI account is set on the shared profile in use, which StartListening connects
            // with.
            var profile = ProfileConfigurationService.Current.Profile;
            profile.CUCMPrimaryIP = "127.0.0.1";
            profile.CUCMAppUser = "ctiuser";
            profile.CUCMAppPassword = "cti-secret";
            var inService = false;
            EventHandler<JavaProviderInServiceEventArg> handler = (sender, e) => inService = true;
            EventManager.JavaProviderInServiceEvent += handler;
            var context = SynchronizationContext.Current;
            try
            {
                // The event thread is current only during StartListening, so the processor's
                // events are posted to it. The old context is restored straight away, and again in
                // finally in case StartListening throws.
                SynchronizationContext.SetSynchronizationContext(Events);
                JTAPIProcessor.Instance.StartListening();
                SynchronizationContext.SetSynchronizationContext(context);
                // Returns once the provider is in service, or fails after Timeout.
                WaitFor(() => inService);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                EventManager.JavaProviderInServiceEvent -= handler;
            }
        }

        /// <summary>
        /// A tab with a speed dial of the outside number, whose number the helper watches (as the
        /// window has it once the helper is in service).
        /// </summary>
        private static SpeedDialDataContext MonitoredSpeedDials()
        {
            // Resources in the invariant culture give fixed speed-dial texts, which the forward
            // status test checks.
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(TelephonyTests).Assembly), CultureInfo.InvariantCulture);
            return Events.Get(() =>
            {
                // Built on the event thread in this order: the collection is initialized, the tab
                // is created, and then MonitorSpeedDials runs.
                SpeedDialCollection.GetInstance().Initialize();
                var tab = new SpeedDialDataContext(new ObservableCollection<SpeedDial> { new SpeedDial("Outside", "Outside", Outside, "Contacts", null) }, "Contacts");
                EventManager.MonitorSpeedDials();
                return tab;
            });
        }

        private void WaitForConsole(string text)
        {
            var watch = Stopwatch.StartNew();
            string line;
            // Reads and drops lines until the wanted one arrives. The remaining time shrinks on
            // each pass and is clamped at 0.
            while (_console.TryTake(out line, Math.Max(0, Timeout - (int)watch.ElapsedMilliseconds)))
            {
                if (line == text)
                    return;
            }
            Assert.Fail("The stand-in did not write: " + text);
        }

        /// <summary>
        /// A call from line 1001 to the outside number, answered.
        /// </summary>
        private DirectCallVM ConnectedCall()
        {
            StartPhoneSystem();
            EventManager.MakeCall(Mac, "1001", Outside, _internal);
            return WaitForCall("1001", c => c.State == CallStates.Connected);
        }

        private static DirectCallVM WaitForCall(string lineNumber, Func<DirectCallVM, bool> condition)
        {
            DirectCallVM call = null;
            // The lookup and the condition both run on the event thread inside WaitFor; the match
            // is kept in call so it can be returned.
            WaitFor(() => (call = EventManager.GetDirectCallCollection().FirstOrDefault(c => c.Line.Number == lineNumber && condition(c))) != null);
            return call;
        }

        internal static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // The condition runs on the event thread every 10 ms; once Timeout passes, the
            // assertion fails the test.
            while (!Events.Get(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < Timeout, "Timed out waiting for the phone system.");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs what is posted to it one after the other on its own thread, as the UI thread does.
        /// </summary>
        internal sealed class EventThread : SynchronizationContext
        {
            /// <summary>
            /// Work items, run in the order they were added.
            /// </summary>
            private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

            public EventThread()
            {
                // A single background thread drains the queue for the life of the process, so it
                // never keeps the test run alive.
                new Thread(() =>
                {
                    foreach (var action in _work.GetConsumingEnumerable())
                        action();
                }) { IsBackground = true }.Start();
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                // Callbacks that the services post through this context join the same queue as
                // Get's reads.
                _work.Add(() => callback(state));
            }

            /// <summary>
            /// Runs read on the event thread and blocks the caller until it finishes, returning its
            /// value or rethrowing its exception. Calling Get from an action already on the event
            /// thread would wait on a queue item that cannot start, so it must only be called from
            /// other threads.
            /// </summary>
            public T Get<T>(Func<T> read)
            {
                var result = new TaskCompletionSource<T>();
                _work.Add(() =>
                {
                    try
                    {
                        result.SetResult(read());
                    }
                    catch (Exception ex)
                    {
                        result.SetException(ex);
                    }
                });
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException.
                return result.Task.GetAwaiter().GetResult();
            }
        }
    }
}
