using System;
using System.IO;
using System.Net;
using Sytanex.Logging;

namespace Sytanex.TORTEDOR.Desktop.Updater.Downloader
{
    /// <summary>
    /// Downloads the update named by a URL (ftp:, http: or file:) into a folder.
    /// </summary>
    public class UpdateDownloader
    {
        private readonly string _targetDir;
        private readonly string _url;

        public UpdateDownloader(string targetDir, string url)
        {
            _targetDir = targetDir;
            _url = url;
        }

        /// <summary>Downloads the update under its own file name; false, logged, when that fails.</summary>
        public bool Update()
        {
            try
            {
                var uri = new Uri(_url);
                Directory.CreateDirectory(_targetDir);
                using (var client = new WebClient())
                {
                    client.DownloadFile(uri, Path.Combine(_targetDir, Path.GetFileName(uri.LocalPath)));
                }
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException || ex is IOException)
            {
                Logger.Log("The update " + _url + " was not downloaded: " + ex.Message, Logger.LEVEL.ERROR);
                return false;
            }
        }
    }
}
