using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Sytanex.TORTEDOR.Services.Config
{
    /// <summary>
    /// The application settings (App.config appSettings, one key per property) and the dialled-number
    /// history kept under the local data folder. Folder settings may hold environment variables.
    /// </summary>
    public class ApplicationConfigurationService
    {
        private const string CallHistoryFileName = "CallHistory.txt";
        private const string NotesFolderName = "Notes";

        private readonly NameValueCollection _settings;

        private ApplicationConfigurationService(NameValueCollection settings)
        {
            _settings = settings;
        }

        public static ApplicationConfigurationService Current { get; private set; }

        public static void Init(NameValueCollection settings)
        {
            Current = new ApplicationConfigurationService(settings);
        }

        private string Get(string key)
        {
            return _settings[key] ?? string.Empty;
        }

        private string GetFolder(string key)
        {
            return Environment.ExpandEnvironmentVariables(Get(key));
        }

        public string AcoUserGuide => Get(nameof(AcoUserGuide));
        public string AppLogo => Get(nameof(AppLogo));
        public string AppTitle => Get(nameof(AppTitle));
        /// <summary>The port of the call manager's AXL service, used where an address names none.</summary>
        public int AxlPort => int.Parse(Get(nameof(AxlPort)), CultureInfo.InvariantCulture);
        /// <summary>How the AXL service is reached: "https" on a call manager, "http" on the stand-in.</summary>
        public string AxlScheme => Get(nameof(AxlScheme));
        public string BrandLogo => Get(nameof(BrandLogo));
        public string Company_Name => Get(nameof(Company_Name));
        public string ContactUsCCMail => Get(nameof(ContactUsCCMail));
        public string ContactUsMail => Get(nameof(ContactUsMail));
        public string DirectoryCSVTemplate => Get(nameof(DirectoryCSVTemplate));
        /// <summary>Minutes between two readings of the directory source.</summary>
        public int DirectoryRefreshInterval => int.Parse(Get(nameof(DirectoryRefreshInterval)), CultureInfo.InvariantCulture);
        /// <summary>Seconds between two readings of the contacts' Exchange presence.</summary>
        public int ExchangeRefreshInterval => int.Parse(Get(nameof(ExchangeRefreshInterval)), CultureInfo.InvariantCulture);
        public string HelpContent => Get(nameof(HelpContent));
        /// <summary>An address whose answer tells that the network is reached.</summary>
        public string InternetCheckUrl => Get(nameof(InternetCheckUrl));
        /// <summary>The JTAPI helper's program: a file beside the console, or one found on the PATH.</summary>
        public string JTAPIHelperExecutable => Get(nameof(JTAPIHelperExecutable));
        /// <summary>The helper's arguments; {0} stands for JTAPIHelperPort.</summary>
        public string JTAPIHelperArguments => Get(nameof(JTAPIHelperArguments));
        /// <summary>The port on 127.0.0.1 where the helper takes the console's commands.</summary>
        public int JTAPIHelperPort => int.Parse(Get(nameof(JTAPIHelperPort)), CultureInfo.InvariantCulture);
        public string JtapiVersion => Get(nameof(JtapiVersion));
        public string Killtorestartinterval => Get(nameof(Killtorestartinterval));
        public string LDAPFieldMap => Get(nameof(LDAPFieldMap));
        public string LDAPSearchFilter => Get(nameof(LDAPSearchFilter));
        /// <summary>The licence server; the request kind ("volume", "trial") is added to it.</summary>
        public string LicenseServerUrl => Get(nameof(LicenseServerUrl));
        public string LocalDataDirectory => GetFolder(nameof(LocalDataDirectory));
        public string LogFileName => GetFolder(nameof(LogFileName));
        public string NativeStringSeparator => Get(nameof(NativeStringSeparator));
        /// <summary>The data folder of the version before this one, whose notes and data are copied in.</summary>
        public string ObsoleteDataDirectory => GetFolder(nameof(ObsoleteDataDirectory));
        public string RoamDataDir => GetFolder(nameof(RoamDataDir));
        public string SiteUrl => Get(nameof(SiteUrl));
        public string SiteUrlForUserGuide => Get(nameof(SiteUrlForUserGuide));
        public string TrainingVideo => Get(nameof(TrainingVideo));
        public string UpdaterFtpUrl => Get(nameof(UpdaterFtpUrl));
        public string WinBackground => Get(nameof(WinBackground));
        public string serverhttp => Get(nameof(serverhttp));

        private string CallHistoryFile => Path.Combine(LocalDataDirectory, CallHistoryFileName);

        /// <summary>The dialled numbers, newest first, as SaveCallHistory left them.</summary>
        public ObservableCollection<string> LoadCallHistory()
        {
            if (!File.Exists(CallHistoryFile))
                return new ObservableCollection<string>();
            return new ObservableCollection<string>(File.ReadAllLines(CallHistoryFile).Where(n => n.Length > 0));
        }

        public void SaveCallHistory(ObservableCollection<string> numbers)
        {
            System.IO.Directory.CreateDirectory(LocalDataDirectory);
            File.WriteAllLines(CallHistoryFile, numbers ?? new ObservableCollection<string>());
        }

        /// <summary>Copies the notes of the version before into this one's notes folder.</summary>
        public void CopyNotes()
        {
            CopyFolder(Path.Combine(ObsoleteDataDirectory, NotesFolderName), Path.Combine(LocalDataDirectory, NotesFolderName));
        }

        /// <summary>
        /// Copies every data folder of the version before into the local data folder; files already
        /// there are kept, so it runs on every start.
        /// </summary>
        public void CopyDataFolders()
        {
            if (!System.IO.Directory.Exists(ObsoleteDataDirectory))
                return;
            foreach (var folder in System.IO.Directory.GetDirectories(ObsoleteDataDirectory))
                CopyFolder(folder, Path.Combine(LocalDataDirectory, Path.GetFileName(folder)));
        }

        private static void CopyFolder(string source, string target)
        {
            if (!System.IO.Directory.Exists(source))
                return;
            System.IO.Directory.CreateDirectory(target);
            foreach (var file in System.IO.Directory.GetFiles(source))
            {
                var copy = Path.Combine(target, Path.GetFileName(file));
                if (!File.Exists(copy))
                    File.Copy(file, copy);
            }
            foreach (var folder in System.IO.Directory.GetDirectories(source))
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
