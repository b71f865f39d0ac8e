using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// A console starting its services anew after the options changed them, against the
    /// phone-system stand-in serving AXL and the JTAPI helper's socket on free ports of 127.0.0.1.
    /// Its phone SEP0011AA220001 has the lines 1001 (Reception) and 1002 (Back office).
    /// </summary>
    [Collection("LocalData")]
    public class SessionRestartTests : IDisposable
    {
        private const int Timeout = 5000;

        private static readonly TelephonyTests.EventThread Events = new TelephonyTests.EventThread();

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly Process _phoneSystem;

        public SessionRestartTests()
        {
            var axlPort = FreePort();
            var jtapiPort = FreePort();
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", _folder },
                { "AxlScheme", "http" },
                { "DirectoryRefreshInterval", "60" },
                { "JTAPIHelperPort", jtapiPort.ToString(CultureInfo.InvariantCulture) }
            });
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            ProfileConfigurationService.Current.SaveProfile(new Profile
            {
                MonitoredDevice = "SEP0011AA220001",
                AxlPrimaryUrl = "127.0.0.1:" + axlPort,
                AxlUserName = "axladmin",
                AxlPassword = "axl-secret"
            });

            _phoneSystem = Process.Start(new ProcessStartInfo("dotnet", "PhoneSystem.dll --axl-port " + axlPort + " --jtapi-port " + jtapiPort)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            string line;
            while ((line = _phoneSystem.StandardOutput.ReadLine()) != null && !line.StartsWith("AXL service", StringComparison.Ordinal))
            {
            }
            Connect();
        }

        public void Dispose()
        {
            JTAPIProcessor.Instance.IsShutdown = true;
            _phoneSystem.Kill();
            _phoneSystem.WaitForExit();
            ProfileConfigurationService.Current.Profile.StopDirectoryRefreshing();
            MonitoringService.ClearMonitoredPoints();
            Events.Get(() =>
            {
                EventManager.ClearLineCollection();
                return true;
            });
            ProfileConfigurationService.Current.mPath = _profilePath;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void RestartingTheServicesListsAndMonitorsTheLinesTheCallManagerHasForTheDevice()
        {
            var monitored = 0;
            EventHandler handler = (sender, e) => monitored++;
            EventManager.ActiveLineDetectedEvent += handler;
            try
            {
                Events.Get(() =>
                {
                    ProfileConfigurationService.Current.RestartServices();
                    return true;
                });
                WaitFor(() => monitored == 2);
            }
            finally
            {
                EventManager.ActiveLineDetectedEvent -= handler;
            }

            var lines = Events.Get(() => EventManager.GetRegularLineCollection().Select(l => l.Number + " " + l.Label).ToList());
            Assert.Equal(new[] { "1001 Reception", "1002 Back office" }, lines);
            Assert.True(MonitoringService.IsContainsLine);
        }

        [Fact]
        public void ResettingTheDeviceEndsTheMonitoringOfItsLines()
        {
            Events.Get(() =>
            {
                ProfileConfigurationService.Current.RestartServices();
                return true;
            });
            Assert.True(MonitoringService.IsContainsLine);

            ProfileConfigurationService.Current.Profile.ResetDevice();

            Assert.False(MonitoringService.IsContainsLine);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Connects to the helper, its events coming on the event thread, and waits for its provider.
        /// </summary>
        private static void Connect()
        {
            var inService = false;
            EventHandler<JavaProviderInServiceEventArg> handler = (sender, e) => inService = true;
            EventManager.JavaProviderInServiceEvent += handler;
            var context = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext(Events);
                JTAPIProcessor.Instance.StartListening();
                SynchronizationContext.SetSynchronizationContext(context);
                WaitFor(() => inService);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                EventManager.JavaProviderInServiceEvent -= handler;
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!Events.Get(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < Timeout, "Timed out waiting for the phone system.");
                Thread.Sleep(10);
            }
        }
    }
}
