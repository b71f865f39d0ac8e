using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Log
{
    /// <summary>
    /// Packs the log files (or, for feedback, the whole data folder) of the folder given to Init
    /// into a zip in its Packages folder, and opens a mail to support about it.
    /// </summary>
    public class LogFilePackageService
    {
        private const string PackagesFolderName = "Packages";

        private static readonly LogFilePackageService _current = new LogFilePackageService();

        private string _directory;

        public static LogFilePackageService Current => _current;

        public void Init(string directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// Zips the *.log files and returns the zip's path with the saved message in message; on
        /// failure returns "" with the reason in message.
        /// </summary>
        public string CreateLogPackage(ref string message)
        {
            var zip = CreatePackage("Logs", "*.log", ref message);
            if (zip.Length > 0)
                message = string.Format(LanguageService.Current.LogFilePackageServiceMessageLogSaved, zip);
            return zip;
        }

        /// <summary>
        /// Zips every file of the data folder; message stays empty on success and holds the reason
        /// on failure.
        /// </summary>
        public string CreateFeedBackPackage(ref string message)
        {
            return CreatePackage("Feedback", "*", ref message);
        }

        /// <summary>Opens a mail to support naming the package.</summary>
        public static void SendLogsEmail(string zipPath)
        {
            var mail = "mailto:" + ApplicationConfigurationService.Current.ContactUsMail
                + "?subject=" + Uri.EscapeDataString("TORTEDOR Desktop logs")
                + "&body=" + Uri.EscapeDataString("Log package: " + zipPath);
            Process.Start(mail);
        }

        private string CreatePackage(string name, string pattern, ref string message)
        {
            if (!System.IO.Directory.Exists(_directory))
            {
                message = string.Format(LanguageService.Current.LogFilePackageServiceMessageDirectoryDoesnotExist, _directory);
                return string.Empty;
            }
            var packages = Path.Combine(_directory, PackagesFolderName);
            var zipPath = Path.Combine(packages, name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
            try
            {
                System.IO.Directory.CreateDirectory(packages);
                var files = System.IO.Directory.GetFiles(_directory, pattern, SearchOption.AllDirectories)
                    .Where(f => !f.StartsWith(packages + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
                using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        // The log file stays open for writing, so it is read with write sharing.
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var target = zip.CreateEntry(file.Substring(_directory.Length).TrimStart(Path.DirectorySeparatorChar)).Open())
                        {
                            source.CopyTo(target);
                        }
                    }
                }
                return zipPath;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Log("LogFilePackageService: " + ex.Message, Logger.LEVEL.ERROR);
                message = ex.Message;
                return string.Empty;
            }
        }
    }
}
