// Restarts the console, as AppWindow's RestartConsoleEvent starts it from beside ConsoleOperator.exe:
//   CommandRunner <process name> "<assembly path>" <seconds>
// waits the seconds for the console's processes to end, ends those still running, and starts the
// assembly again.
using System;
using System.Diagnostics;
using System.Globalization;

namespace Sytanex.TORTEDOR.CommandRunner
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var deadline = DateTime.UtcNow.AddSeconds(double.Parse(args[2], CultureInfo.InvariantCulture));
            foreach (var process in Process.GetProcessesByName(args[0]))
            {
                var left = (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                if (!process.WaitForExit(left))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
            Process.Start(args[1]);
        }
    }
}
