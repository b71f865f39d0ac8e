using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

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
}
