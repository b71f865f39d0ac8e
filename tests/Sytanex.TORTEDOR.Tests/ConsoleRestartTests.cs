using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// CommandRunner with the arguments the console's restart gives it. The console is a copy of
    /// the phone-system stand-in under a name of its own; started again without arguments, it
    /// says how it is started.
    /// </summary>
    public class ConsoleRestartTests
    {
        [Fact]
        public void AConsoleStillRunningAfterTheIntervalIsEndedAndStartedAgain()
        {
            var name = "tc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var extension = OperatingSystem.IsWindows() ? ".exe" : string.Empty;
            var path = Path.Combine(AppContext.BaseDirectory, name + extension);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "PhoneSystem" + extension), path);
            try
            {
                using (var console = Process.Start(new ProcessStartInfo(path, "--jtapi-port " + StandIns.FreePort())
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                }))
                {
                    // Its first line tells that it listens.
                    console.StandardOutput.ReadLine();
                    using (var runner = Process.Start(new ProcessStartInfo("dotnet", "CommandRunner.dll " + name + " \"" + path + "\" 1")
                    {
                        WorkingDirectory = AppContext.BaseDirectory,
                        UseShellExecute = false,
                        RedirectStandardError = true
                    }))
                    {
                        var startedAgain = runner.StandardError.ReadToEnd();
                        runner.WaitForExit();

                        Assert.True(console.HasExited);
                        Assert.StartsWith("Usage: PhoneSystem", startedAgain);
                    }
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
