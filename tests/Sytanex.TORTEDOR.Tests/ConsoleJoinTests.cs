using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Sytanex.TORTEDOR.Collections.Calls;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Java;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// What the main window waits for from the services: the directory read, the keypad of the
    /// calls list, and the JTAPI helper's refusals and end (the phone-system stand-in on a free port
    /// of 127.0.0.1). Events come on the telephony tests' event thread, which stands for the UI thread.
    /// </summary>
    [Collection("LocalData")]
    public class ConsoleJoinTests : IDisposable
    {
        private static readonly TelephonyTests.EventThread Events = TelephonyTests.Events;

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly int _port = StandIns.FreePort();
        private Process _phoneSystem;

        public ConsoleJoinTests()
        {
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
            JTAPIProcessor.Instance.IsShutdown = true;
            if (_phoneSystem != null && !_phoneSystem.HasExited)
            {
                _phoneSystem.Kill();
                _phoneSystem.WaitForExit();
            }
            JavaLauncher.KillJavaPID();
            MonitoringService.ClearMonitoredPoints();
            Events.Get(() =>
            {
                EventManager.RemoveAllCalls();
                return true;
            });
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void ADirectoryThatCannotBeReadIsDoneAllTheSameOnTheThreadThatStartedIt()
        {
            var service = new CSVDirectoryService { CSVFilePath = Path.Combine(_folder, "Missing.csv") };
            Thread doneOn = null;
            EventHandler handler = (sender, e) => doneOn = Thread.CurrentThread;
            EventManager.RefreshDirectoryDone += handler;
            var context = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext(Events);
                service.StartRefreshing();
                SynchronizationContext.SetSynchronizationContext(context);
                TelephonyTests.WaitFor(() => doneOn != null);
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
            var call = new DirectCallVM { ID = 1, Line = new Line { MAC = "SEP0011AA220001", Number = "1001" }, State = CallStates.Active };
            var calls = Events.Get(() =>
            {
                EventManager.GetDirectCallCollection().Add(call);
                return new DirectCallDataContext();
            });
            DialPadEventArg asked = null;
            EventHandler<DialPadEventArg> handler = (sender, e) => asked = e;
            DirectCallDataContext.DialPadWindow += handler;
            try
            {
                calls.KeypadCommand.Execute(null);
                Assert.Null(asked);

                call.IsSelected = true;
                calls.KeypadCommand.Execute(null);
                Assert.True(asked.IsVoid);
            }
            finally
            {
                DirectCallDataContext.DialPadWindow -= handler;
            }
        }

        [Fact]
        public void AWrongCtiPasswordOpensNoProviderAndNoLineIsMonitored()
        {
            _phoneSystem = StandIns.StartPhoneSystem("--jtapi-port " + _port);
            var profile = ProfileConfigurationService.Current.Profile;
            profile.CUCMPrimaryIP = "127.0.0.1";
            profile.CUCMAppUser = "ctiuser";
            profile.CUCMAppPassword = "wrong";
            var inService = false;
            var refused = false;
            EventHandler<JavaProviderInServiceEventArg> inServiceHandler = (sender, e) => inService = true;
            EventHandler refusedHandler = (sender, e) => refused = true;
            EventManager.JavaProviderInServiceEvent += inServiceHandler;
            EventManager.DeviceSubscribeFailedEvent += refusedHandler;
            var context = SynchronizationContext.Current;
            try
            {
                var device = new Profile();
                device.MonitoredDev.Lines.Add(new Line { MAC = "SEP0011AA220001", Number = "1001", Partition = new Partition("Internal", null, null) });
                device.StartMonitoringDevice();
                SynchronizationContext.SetSynchronizationContext(Events);
                JTAPIProcessor.Instance.StartListening();
                SynchronizationContext.SetSynchronizationContext(context);

                TelephonyTests.WaitFor(() => refused);
                Assert.False(Events.Get(() => inService));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                EventManager.JavaProviderInServiceEvent -= inServiceHandler;
                EventManager.DeviceSubscribeFailedEvent -= refusedHandler;
            }
        }

        [Fact]
        public void TheHelperEndingUnaskedIsACrashAndEndingItIsNot()
        {
            var crashes = 0;
            EventHandler handler = (sender, e) => Interlocked.Increment(ref crashes);
            EventManager.JavaCrashEvent += handler;
            try
            {
                Assert.True(JavaLauncher.StartJava(AppContext.BaseDirectory));
                JavaLauncher.KillJavaPID();
                Assert.True(JavaLauncher.StartJava(AppContext.BaseDirectory));
                var pid = File.ReadAllText(Path.Combine(_folder, "JTAPIHelper.pid")).Split(' ')[0];
                using (var helper = Process.GetProcessById(int.Parse(pid, CultureInfo.InvariantCulture)))
                    helper.Kill();

                TelephonyTests.WaitFor(() => crashes > 0);
                Assert.Equal(1, crashes);
            }
            finally
            {
                EventManager.JavaCrashEvent -= handler;
            }
        }
    }
}
