using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory of a CSV file at an address (http, https, file or a local path). It is
    /// downloaded to a temporary file, which becomes the cache file in the local data folder; the
    /// contacts are read from the cache, so the last download serves while the address fails.
    /// </summary>
    public class RemotedCSVDirectoryService : CachedDirectoryService
    {
        private const string CacheFileName = "DirectoryCache.csv";

        public string DirectoryUrl
        {
            get { return Settings.DirectoryUrl; }
            set { Settings.DirectoryUrl = value; }
        }

        public string TempCacheFilePath
        {
            get { return Path.Combine(Path.GetTempPath(), "TORTEDOR" + CacheFileName); }
        }

        internal static string CacheFilePath
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, CacheFileName); }
        }

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.Remote;
        }

        /// <summary>
        /// Downloads DirectoryUrl to TempCacheFilePath; false, with the failure logged, when it
        /// cannot be had.
        /// </summary>
        public bool DownloadFileByUrl()
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(DirectoryUrl, TempCacheFilePath);
                }
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException)
            {
                Logger.Log("The directory " + DirectoryUrl + " could not be downloaded", Logger.LEVEL.ERROR, ex);
                return false;
            }
        }

        /// <summary>
        /// Makes the downloaded file the cache; false when nothing was downloaded.
        /// </summary>
        public bool CreateCacheFromTemp()
        {
            if (!File.Exists(TempCacheFilePath))
                return false;
            System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.LocalDataDirectory);
            File.Copy(TempCacheFilePath, CacheFilePath, true);
            File.Delete(TempCacheFilePath);
            return true;
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            if (DownloadFileByUrl())
                CreateCacheFromTemp();
            return File.Exists(CacheFilePath) ? CSVDirectoryService.ReadFile(CacheFilePath) : new List<DirectoryEntity>();
        }
    }
}
