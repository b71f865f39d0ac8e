/*
 * Checks that ProfileConfigurationService.RestartServices, run on the shared event thread, asks
 * the phone system for the lines of the saved device and starts monitoring them. The constructor
 * saves a profile that points at a phone-system process on two free loopback ports. It then waits
 * for the AXL side and connects the helper through TelephonyTests.Connect. Dispose tears all of
 * this down and clears the shared line and monitoring state.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Sytanex.TORTEDOR.EventManagers.Classes;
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
        // The thread the helper's events come on, shared with TelephonyTests.Connect.
        private static readonly TelephonyTests.EventThread Events = TelephonyTests.Events;

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly Process _phoneSystem;

        public SessionRestartTests()
        {
            // Two separate ports, one for AXL requests and one for the helper's socket, both
            // handed to the process below.
            var axlPort = StandIns.FreePort();
            var jtapiPort = StandIns.FreePort();
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", _folder },
                { "AxlScheme", "http" },
                { "DirectoryRefreshInterval", "60" },
                { "JTAPIHelperPort", jtapiPort.ToString(CultureInfo.InvariantCulture) }
            });
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            // Only the device and the AXL account are saved; the lines themselves have to come
            // from the phone system.
            ProfileConfigurationService.Current.SaveProfile(new Profile
            {
                MonitoredDevice = "SEP0011AA220001",
                AxlPrimaryUrl = "127.0.0.1:" + axlPort,
                AxlUserName = "axladmin",
                AxlPassword = "axl-secret"
            });

            _phoneSystem = StandIns.StartPhoneSystem("--axl-port " + axlPort + " --jtapi-port " + jtapiPort);
            // AXL must answer before Connect runs and before any restart asks it for lines.
            StandIns.WaitForAxl(_phoneSystem);
            TelephonyTests.Connect();
        }

        public void Dispose()
        {
            // The processor is marked shut down before the process dies. Directory refreshing and
            // monitored points are then stopped, and the line collection is cleared on the event
            // thread where it lives.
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
                // Runs on the event thread, so the line collection is filled on the thread that
                // reads it.
                Events.Get(() =>
                {
                    ProfileConfigurationService.Current.RestartServices();
                    return true;
                });
                // One ActiveLineDetected event per line, so a count of 2 means both 1001 and 1002
                // are monitored.
                TelephonyTests.WaitFor(() => monitored == 2);
            }
            finally
            {
                EventManager.ActiveLineDetectedEvent -= handler;
            }

            // The labels come from the phone system, since the saved profile had none.
            var lines = Events.Get(() => EventManager.GetRegularLineCollection().Select(l => l.Number + " " + l.Label).ToList());
            Assert.Equal(new[] { "1001 Reception", "1002 Back office" }, lines);
            Assert.True(MonitoringService.IsContainsLine);
        }
    }
}
