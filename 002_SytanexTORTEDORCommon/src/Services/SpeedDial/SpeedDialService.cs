using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.SpeedDial
{
    /// <summary>
    /// The speed-dial tabs, kept in SpeedDials.xml in the local data folder, and the phone books
    /// fetched for a remote import.
    /// </summary>
    public static class SpeedDialService
    {
        // Inside this namespace SpeedDial names the namespace, so the type is Models.Entities.SpeedDial.
        private const string SpeedDialsFileName = "SpeedDials.xml";
        private const string TempFileName = "RemotePhoneBook.tmp";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SpeedDials));

        private static string SpeedDialsFile
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, SpeedDialsFileName); }
        }

        /// <summary>
        /// Where DownloadFileByUrl puts the phone book.
        /// </summary>
        public static string TempFilePath
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, TempFileName); }
        }

        /// <summary>
        /// The saved tabs; no tabs when nothing was saved yet, null when the file cannot be read
        /// (it is then not written over).
        /// </summary>
        public static SpeedDials LoadSpeedDials()
        {
            if (!File.Exists(SpeedDialsFile))
            {
                return new SpeedDials { SpeedDialTabs = new SpeedDialTab[0] };
            }
            try
            {
                using (var stream = File.OpenRead(SpeedDialsFile))
                {
                    return (SpeedDials)Serializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log("The speed-dial file cannot be read.", Logger.LEVEL.ERROR, ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the tabs; of each speed dial only what the file keeps.
        /// </summary>
        public static void SaveSpeedDials(SpeedDials speedDials)
        {
            var stored = new SpeedDials
            {
                SpeedDialTabs = speedDials.SpeedDialTabs.Select(t => new SpeedDialTab
                {
                    Title = t.Title,
                    Id = t.Id,
                    Owner = t.Owner,
                    SpeedDials = new ObservableCollection<Models.Entities.SpeedDial>(t.SpeedDials.Select(s => new Models.Entities.SpeedDial(s)))
                }).ToArray()
            };
            System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.LocalDataDirectory);
            using (var stream = File.Create(SpeedDialsFile))
            {
                Serializer.Serialize(stream, stored);
            }
        }

        /// <summary>
        /// Fetches the phone book at url (an address of the web or a file path) into TempFilePath;
        /// false when it cannot be had.
        /// </summary>
        public static bool DownloadFileByUrl(string url)
        {
            try
            {
                System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.LocalDataDirectory);
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, TempFilePath);
                }
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is NotSupportedException)
            {
                Logger.Log("The phone book " + url + " cannot be fetched.", Logger.LEVEL.ERROR, ex);
                return false;
            }
        }

        public static void RemoveTemp()
        {
            File.Delete(TempFilePath);
        }
    }
}
