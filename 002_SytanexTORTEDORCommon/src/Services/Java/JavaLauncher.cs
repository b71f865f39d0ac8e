using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using Sytanex.Logging;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Java
{
    /// <summary>
    /// Starts and stops the JTAPI helper process that App.config names (JTAPIHelperExecutable,
    /// JTAPIHelperArguments, JTAPIHelperPort). Its process id and start time are kept in a file of
    /// the local data folder, so a helper left by a run that ended abruptly can be ended. A helper
    /// that ends without StopJava or KillJavaPID asking it to raises EventManager.JavaCrashEvent.
    /// </summary>
    public static class JavaLauncher
    {
        private const string PidFileName = "JTAPIHelper.pid";
        private const string JTAPIJarName = "jtapi.jar";
        private const string JTAPIJarPath = "/plugins/" + JTAPIJarName;
        private const int StopTimeout = 5000;

        private static Process _process;

        private static string PidFile => Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, PidFileName);

        /// <summary>
        /// Ends a helper left running by an earlier run.
        /// </summary>
        public static void InitialJavaStartup()
        {
            KillJavaPID();
        }

        /// <summary>
        /// Fetches the JTAPI library from the call manager in use (AxlService.CucmIp) into path;
        /// false when it cannot be had.
        /// </summary>
        public static bool GetJTAPIJar(string path)
        {
            try
            {
                var uri = AxlService.GetUri(AxlService.Instance.CucmIp, JTAPIJarPath);
                using (var client = new WebClient())
                    client.DownloadFile(uri, Path.Combine(path, JTAPIJarName));
                Logger.Log("JTAPI library fetched from " + uri, Logger.LEVEL.INFO);
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException)
            {
                Logger.Log("The JTAPI library could not be fetched from " + AxlService.Instance.CucmIp, Logger.LEVEL.ERROR, ex);
                return false;
            }
        }

        /// <summary>
        /// Starts the helper, looked for in path first, with path as its working folder; true when
        /// it runs (also when it was running already). A helper whose link just dropped may still be
        /// ending: it is given StopTimeout to end before it counts as running.
        /// </summary>
        public static bool StartJava(string path)
        {
            if (_process != null && !_process.WaitForExit(StopTimeout))
                return true;
            var settings = ApplicationConfigurationService.Current;
            var executable = Path.Combine(path, settings.JTAPIHelperExecutable);
            if (!File.Exists(executable))
                executable = settings.JTAPIHelperExecutable;
            var info = new ProcessStartInfo(executable, string.Format(CultureInfo.InvariantCulture, settings.JTAPIHelperArguments, settings.JTAPIHelperPort))
            {
                WorkingDirectory = path,
                UseShellExecute = false
            };
            try
            {
                _process = Process.Start(info);
                _process.EnableRaisingEvents = true;
                _process.Exited += HelperExited;
            }
            catch (Win32Exception ex)
            {
                Logger.Log("The JTAPI helper " + executable + " could not be started.", Logger.LEVEL.ERROR, ex);
                return false;
            }
            System.IO.Directory.CreateDirectory(settings.LocalDataDirectory);
            File.WriteAllText(PidFile, _process.Id.ToString(CultureInfo.InvariantCulture) + " "
                + _process.StartTime.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
            Logger.Log("JTAPI helper started, process " + _process.Id, Logger.LEVEL.INFO);
            return true;
        }

        /// <summary>
        /// Asks the helper to shut down and waits a while for it to end.
        /// </summary>
        public static void StopJava()
        {
            if (_process == null || _process.HasExited)
                return;
            _process.Exited -= HelperExited;
            JTAPIProcessor.Instance.Send("SHUTDOWN");
            if (!_process.WaitForExit(StopTimeout))
                Logger.Log("The JTAPI helper did not shut down.", Logger.LEVEL.WARNING);
        }

        /// <summary>
        /// Ends the helper whose process id is kept, if it still runs.
        /// </summary>
        public static void KillJavaPID()
        {
            var process = _process ?? RecordedProcess();
            _process = null;
            if (process != null && !process.HasExited)
            {
                process.Exited -= HelperExited;
                process.Kill();
                process.WaitForExit(StopTimeout);
                Logger.Log("JTAPI helper process " + process.Id + " ended.", Logger.LEVEL.INFO);
            }
            if (File.Exists(PidFile))
                File.Delete(PidFile);
        }

        private static void HelperExited(object sender, EventArgs e)
        {
            Logger.Log("The JTAPI helper ended by itself.", Logger.LEVEL.ERROR);
            EventManager.RaiseJavaCrash();
        }

        /// <summary>
        /// The process the pid file names, if one with that id and start time runs.
        /// </summary>
        private static Process RecordedProcess()
        {
            if (!File.Exists(PidFile))
                return null;
            var parts = File.ReadAllText(PidFile).Split(' ');
            try
            {
                var process = Process.GetProcessById(int.Parse(parts[0], CultureInfo.InvariantCulture));
                if (process.StartTime.ToUniversalTime().Ticks == long.Parse(parts[1], CultureInfo.InvariantCulture))
                    return process;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is Win32Exception)
            {
                // No process with that id runs, it ended meanwhile, or it is another user's: not the helper.
                Logger.Log("JavaLauncher: the recorded helper process is not running: " + ex.Message, Logger.LEVEL.DEBUG);
            }
            return null;
        }
    }
}
