/*
 * Tests CallQueueStatusService against a phone-system process started for each test on two free
 * ports, one for JTAPI and one for the real-time service. The real-time address, credentials and
 * hunt pilot 5000 go into the current profile. The constructor connects telephony through
 * TelephonyTests. Dispose undoes everything: it stops the queue service, clears hunt pilots, marks
 * JTAPIProcessor shut down, ends the process, clears monitored points and removes calls on the
 * event thread. Calls are driven by writing commands to the process's standard input, and call
 * lists are read through Events so they are touched on that thread.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.Services.Operator.CallQueueStatus;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The queued calls panel's list, read by the call-queue status service from the phone-system
    /// stand-in's real-time service, whose hunt pilot 5000 has the member lines 1001 and 1002.
    /// </summary>
    [Collection("LocalData")]
    public class QueuedCallsTests : IDisposable
    {
        /// <summary>
        /// Shared with TelephonyTests, so both classes use one event thread for EventManager's call
        /// collections.
        /// </summary>
        private static readonly TelephonyTests.EventThread Events = TelephonyTests.Events;

        private readonly Process _phoneSystem;

        public QueuedCallsTests()
        {
            var jtapiPort = StandIns.FreePort();
            var realTimePort = StandIns.FreePort();
            // The JTAPI port goes into the configuration before the process starts, so the client
            // and the process use the same port.
            ApplicationConfigurationService.Init(new NameValueCollection { { "JTAPIHelperPort", jtapiPort.ToString(CultureInfo.InvariantCulture) } });
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(QueuedCallsTests).Assembly), CultureInfo.InvariantCulture);
            var profile = ProfileConfigurationService.Current.Profile;
            profile.RealTimeServerUrl = "http://127.0.0.1:" + realTimePort;
            profile.RealTimeServerUsername = "axladmin";
            profile.RealTimeServerPassword = "axl-secret";
            profile.SetHuntPilots("5000");
            // Started after the profile is filled; the same two ports are passed on its command
            // line.
            _phoneSystem = StandIns.StartPhoneSystem("--jtapi-port " + jtapiPort + " --realtime-port " + realTimePort);
            TelephonyTests.Connect();
        }

        public void Dispose()
        {
            CallQueueStatusService.Current.Stop();
            ProfileConfigurationService.Current.Profile.SetHuntPilots(string.Empty);
            JTAPIProcessor.Instance.IsShutdown = true;
            _phoneSystem.Kill();
            // Waiting for exit means the ports are free again before the next test picks its own.
            _phoneSystem.WaitForExit();
            MonitoringService.ClearMonitoredPoints();
            // Runs on the event thread, where the call collections are kept; the true return value
            // only satisfies Get's signature.
            Events.Get(() =>
            {
                EventManager.RemoveAllCalls();
                return true;
            });
        }

        [Fact]
        public void TwoCallsWaitOnThePilotAndTheAnsweredOneLeavesTheQueue()
        {
            var device = new Profile();
            device.MonitoredDev.Lines.Add(new Line { MAC = "SEP0011AA220001", Number = "1001", Partition = new Partition("Internal", null, null) });
            var monitored = false;
            EventHandler handler = (sender, e) => monitored = true;
            EventManager.ActiveLineDetectedEvent += handler;
            // The test waits for ActiveLineDetectedEvent before starting the queue service, then
            // unsubscribes so the handler does not outlive the test.
            device.StartMonitoringDevice();
            TelephonyTests.WaitFor(() => monitored);
            EventManager.ActiveLineDetectedEvent -= handler;
            var queue = CallQueueStatusService.Current.QueuedCalls;
            var context = SynchronizationContext.Current;
            // Start runs with Events as the current synchronization context, so the service can
            // capture it for its updates to QueuedCalls. The previous context is then restored,
            // and the list is read only through Events.Get.
            SynchronizationContext.SetSynchronizationContext(Events);
            CallQueueStatusService.Current.Start();
            SynchronizationContext.SetSynchronizationContext(context);

            // Each ring line gives the pilot, the caller number and a name; the assert below
            // expects the two queued calls in ring order.
            _phoneSystem.StandardInput.WriteLine("ring 5000 5551111 Ann");
            _phoneSystem.StandardInput.WriteLine("ring 5000 5552222 Bob");
            // Waits for both the queue and the direct call list, so the call to answer exists
            // before it is looked up.
            TelephonyTests.WaitFor(() => queue.Count == 2 && EventManager.GetDirectCallCollection().Count == 2);
            Assert.Equal(new[] { "5551111", "5552222" }, Events.Get(() => queue.Select(c => c.Caller).ToArray()));

            // The call is found on the event thread and answered from the test thread.
            Events.Get(() => EventManager.GetDirectCallCollection().First(c => c.RemoteNumber == "5551111")).AnswerCall();

            // Answering takes that call off the queue, leaving only the second caller.
            TelephonyTests.WaitFor(() => queue.Count == 1);
            Assert.Equal("5552222", Events.Get(() => queue.Single().Caller));
        }

        [Fact]
        public void AnAddressWithoutSchemeOrOfAnotherSchemeFailsAsAnUnreachableOneDoes()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            var url = profile.RealTimeServerUrl;
            var failures = 0;
            // Interlocked because failures may be reported from the service's own thread while the
            // test reads the count.
            EventHandler<System.IO.ErrorEventArgs> handler = (sender, e) => Interlocked.Increment(ref failures);
            CallQueueStatusService.ExceptionEventHandler += handler;
            foreach (var address in new[] { "localhost", "ftp://127.0.0.1" })
            {
                profile.RealTimeServerUrl = url.Replace("http://127.0.0.1", address);
                // Each address must raise exactly one more failure than the count taken before
                // Start.
                var before = failures;
                CallQueueStatusService.Current.Start();
                TelephonyTests.WaitFor(() => failures == before + 1);
            }
            CallQueueStatusService.ExceptionEventHandler -= handler;
        }
    }
}
