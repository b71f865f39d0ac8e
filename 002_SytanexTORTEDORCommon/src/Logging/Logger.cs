using System;
using System.IO;
using System.Text;

namespace Sytanex.Logging
{
    /// <summary>
    /// Writes timestamped lines to the log file. The log-config file gives the lowest level written
    /// (a line "Level=INFO"); DEBUG, TRACE and ALL lines are written only while debug mode is allowed.
    /// </summary>
    public static class Logger
    {
        public enum LEVEL
        {
            ALL,
            TRACE,
            DEBUG,
            INFO,
            WARNING,
            IMPORTANT,
            ERROR,
            Debug = DEBUG,
            Info = INFO,
            Error = ERROR
        }

        private static readonly object _lock = new object();
        private static string _logFile;
        private static LEVEL _level = LEVEL.INFO;
        private static bool _debugMode;

        /// <summary>
        /// Reads the lowest level from the config file (when it exists) and opens the log file;
        /// without append the file is started anew.
        /// </summary>
        public static void Init(string configFile, string logFileName, bool append)
        {
            lock (_lock)
            {
                _level = ReadLevel(configFile);
                _logFile = Path.GetFullPath(Environment.ExpandEnvironmentVariables(logFileName));
                var directory = Path.GetDirectoryName(_logFile);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                if (!append)
                    File.WriteAllText(_logFile, string.Empty);
            }
        }

        public static void AllowDebugMode(bool allow)
        {
            _debugMode = allow;
        }

        public static void Log(string message)
        {
            Log(message, LEVEL.INFO, null);
        }

        public static void Log(string message, LEVEL level)
        {
            Log(message, level, null);
        }

        public static void Log(string message, LEVEL level, Exception exception)
        {
            if (_logFile == null || (level <= LEVEL.DEBUG ? !_debugMode : level < _level))
                return;
            var line = new StringBuilder()
                .Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                .Append(" [").Append(level).Append("] ")
                .Append(message);
            if (exception != null)
                line.Append(" | ").Append(exception);
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(_logFile, line.AppendLine().ToString());
                }
                catch (IOException)
                {
                    // A line that cannot be written is dropped; logging never stops the caller.
                }
            }
        }

        private static LEVEL ReadLevel(string configFile)
        {
            if (string.IsNullOrEmpty(configFile))
                return LEVEL.INFO;
            var path = Path.IsPathRooted(configFile) ? configFile : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFile);
            if (!File.Exists(path))
                return LEVEL.INFO;
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(new[] { '=' }, 2);
                LEVEL level;
                if (parts.Length == 2 && parts[0].Trim().Equals("Level", StringComparison.OrdinalIgnoreCase)
                    && Enum.TryParse(parts[1].Trim(), true, out level))
                    return level;
            }
            return LEVEL.INFO;
        }
    }
}
