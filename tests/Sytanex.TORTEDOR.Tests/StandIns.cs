using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// Ports of 127.0.0.1 for the stand-ins, and the phone-system stand-in started as a process.
    /// </summary>
    internal static class StandIns
    {
        /// <summary>A port of 127.0.0.1 that nothing listens on now.</summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the phone-system stand-in beside the tests, its console in the test's hands.</summary>
        internal static Process StartPhoneSystem(string arguments)
        {
            return Process.Start(new ProcessStartInfo("dotnet", "PhoneSystem.dll " + arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
        }

        /// <summary>Reads the stand-in's console until its AXL service listens.</summary>
        internal static void WaitForAxl(Process phoneSystem)
        {
            string line;
            while ((line = phoneSystem.StandardOutput.ReadLine()) != null && !line.StartsWith("AXL service", StringComparison.Ordinal))
            {
            }
        }
    }

    /// <summary>
    /// The profile file pointed at a temporary folder for each test and put back afterwards.
    /// </summary>
    public abstract class ProfileFolder : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;

        protected ProfileFolder()
        {
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
        }

        public virtual void Dispose()
        {
            ProfileConfigurationService.Current.mPath = _profilePath;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// The phone-system stand-in started as a process (dotnet PhoneSystem.dll --axl-port) on a free
    /// port of 127.0.0.1, answering AXL from its AxlData.xml; the profile in use points at it with
    /// the data file's AXL account.
    /// </summary>
    public abstract class AxlStandIn : ProfileFolder
    {
        protected const string User = "axladmin";
        protected const string Password = "axl-secret";

        protected readonly string _address;
        private readonly Process _phoneSystem;

        protected AxlStandIn()
        {
            var port = StandIns.FreePort();
            _address = "127.0.0.1:" + port;
            ApplicationConfigurationService.Init(new NameValueCollection { { "AxlScheme", "http" } });
            ProfileConfigurationService.Current.SaveProfile(new Profile { AxlPrimaryUrl = _address, AxlUserName = User, AxlPassword = Password });

            _phoneSystem = StandIns.StartPhoneSystem("--axl-port " + port);
            StandIns.WaitForAxl(_phoneSystem);
        }

        public override void Dispose()
        {
            _phoneSystem.Kill();
            _phoneSystem.WaitForExit();
            base.Dispose();
        }
    }
}
