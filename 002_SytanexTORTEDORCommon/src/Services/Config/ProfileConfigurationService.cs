using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using AXLAPI;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.DeviceCache;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Services.Config
{
    /// <summary>
    /// Holds the operator profile, kept as an XML file at mPath under the program-data folder, and
    /// the AXL connection the first-run wizard found.
    /// </summary>
    public class ProfileConfigurationService
    {
        private const string ProfileFileName = "Profile.xml";

        /// <summary>
        /// The profile file of the version before this one, in ProgramDataFolder.
        /// </summary>
        public const string ObsoleteProfileFileName = "TORTEDOR2Profile.xml";

        /// <summary>
        /// The machine-wide folder of the profile files. It does not depend on the application
        /// settings, since App reads mPath before they are loaded.
        /// </summary>
        public static readonly string ProgramDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sytanex", "TORTEDOR");

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Profile));

        private Profile _profile;

        private ProfileConfigurationService()
        {
        }

        public static ProfileConfigurationService Current { get; } = new ProfileConfigurationService();

        /// <summary>
        /// The profile file.
        /// </summary>
        public string mPath = Path.Combine(ProgramDataFolder, ProfileFileName);

        /// <summary>
        /// The profile in use, read from mPath on first use; a new profile when there is no file
        /// or it cannot be read.
        /// </summary>
        public Profile Profile
        {
            get
            {
                if (_profile == null)
                    _profile = (File.Exists(mPath) ? Read(mPath) : null) ?? new Profile();
                return _profile;
            }
        }

        /// <summary>
        /// The user signed in to the console.
        /// </summary>
        public string CurrentUsername { get; set; }

        /// <summary>
        /// The AXL address the wizard validated.
        /// </summary>
        public string AxlIP { get; set; }

        /// <summary>
        /// The three AXL addresses of the wizard, in field order; blank fields are empty strings.
        /// </summary>
        public List<string> AxlIPs { get; set; }

        public string AxlUserName { get; set; }

        public string AxlPassword { get; set; }

        /// <summary>
        /// The E.164 numbers of the signed-in user's lines, in the user's order, as the call
        /// manager has them over AXL; null when no user is signed in or they cannot be read.
        /// </summary>
        public List<string> GetLinesForUser()
        {
            if (string.IsNullOrEmpty(CurrentUsername))
                return null;
            try
            {
                var user = AxlService.Instance.Request(AxlService.NewRequest("getUser", new XElement("userid", CurrentUsername))).Element("user");
                return user.Elements("lines").Elements("line").Select(l => (string)l.Element("e164Number")).ToList();
            }
            catch (AXLException ex)
            {
                Logger.Log("ProfileConfigurationService.GetLinesForUser : " + ex.Message, Logger.LEVEL.ERROR);
                return null;
            }
        }

        /// <summary>
        /// Starts the services of the profile in use anew, as for a new session: the device's lines
        /// are read from the call manager, listed and monitored, the directory is built anew and the
        /// hunt pilots' queues are read.
        /// </summary>
        public void RestartServices()
        {
            DeviceExtCache.Current.ResetInitialization();
            DeviceExtCache.Current.Init();
            EventManagers.Classes.EventManager.ClearLineCollection();
            foreach (var line in Profile.MonitoredDev.Lines)
                EventManagers.Classes.EventManager.AddRegularLine(line.Number, line.MAC, line.Partition, line.Label, line.IsSilenced, line.LineColor);
            Profile.StartMonitoringDevice();
            Profile.InitDirectoryService();
            Services.Operator.CallQueueStatus.CallQueueStatusService.Current.Start();
        }

        public Profile GetProfile()
        {
            return Profile;
        }

        /// <summary>
        /// Writes the profile in use to mPath; false when it cannot be written.
        /// </summary>
        public bool SaveProfile()
        {
            try
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(mPath));
                using (var writer = XmlWriter.Create(mPath, new XmlWriterSettings { Indent = true }))
                    Serializer.Serialize(writer, Profile);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to save the profile to " + mPath, Logger.LEVEL.ERROR, ex);
                return false;
            }
        }

        /// <summary>
        /// Makes the given profile the one in use and writes it to mPath. A directory service it
        /// brings in place of the one in use (the options build one) reads its source from now
        /// on, and the other stops.
        /// </summary>
        public bool SaveProfile(Profile profile)
        {
            var previous = _profile;
            _profile = profile;
            if (previous != null && profile.DirectoryService != previous.DirectoryService)
            {
                previous.StopDirectoryRefreshing();
                profile.DirectoryService?.StartRefreshing();
            }
            return SaveProfile();
        }

        /// <summary>
        /// Reads a profile file and makes it the one in use; false, with the profile unchanged,
        /// when it cannot be read.
        /// </summary>
        public bool LoadProfile(string path)
        {
            return Apply(path);
        }

        /// <summary>
        /// Downloads a profile file and makes it the one in use; false, with the profile
        /// unchanged, when it cannot be downloaded or read.
        /// </summary>
        public bool LoadProfileByUrl(string url)
        {
            return Apply(url);
        }

        public bool IsObsoleteProfileExists()
        {
            return File.Exists(Path.Combine(ProgramDataFolder, ObsoleteProfileFileName));
        }

        /// <summary>
        /// Makes the profile of the version before this one the one in use.
        /// </summary>
        public bool LoadObsoleteProfile()
        {
            return LoadProfile(Path.Combine(ProgramDataFolder, ObsoleteProfileFileName));
        }

        /// <summary>
        /// A profile read is made the one in use and saved at once, as an import is; without a
        /// language of its own it keeps the one chosen.
        /// </summary>
        private bool Apply(string uri)
        {
            var profile = Read(uri);
            if (profile == null)
                return false;
            if (string.IsNullOrEmpty(profile.Culture))
                profile.Culture = Profile.Culture;
            return SaveProfile(profile);
        }

        /// <summary>
        /// Reads a profile from a file path or URL; null when that fails.
        /// </summary>
        private static Profile Read(string uri)
        {
            try
            {
                using (var reader = XmlReader.Create(uri))
                    return (Profile)Serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to read the profile " + uri, Logger.LEVEL.ERROR, ex);
                return null;
            }
        }
    }
}
