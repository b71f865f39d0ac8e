using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.Server;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Collections.Options
{
    /// <summary>
    /// The server page: whether the management server manages the console, its address (without
    /// the serverhttp prefix), the tenant, and a sign-in that fetches the configuration.
    /// </summary>
    public class ServerDataContext : INotifyPropertyChanged
    {
        private bool _isConsoleManagedByServer;
        private string _aco4XWepApiPath;
        private string _userName;
        private string _tenantId;
        private bool _isServerMultiTenant;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsConsoleManagedByServer
        {
            get { return _isConsoleManagedByServer; }
            set { _isConsoleManagedByServer = value; OnPropertyChanged(); }
        }

        public string Aco4XWepApiPath
        {
            get { return _aco4XWepApiPath; }
            set { _aco4XWepApiPath = value; OnPropertyChanged(); }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; OnPropertyChanged(); }
        }

        public string Password { get; set; }

        public string TenantId
        {
            get { return _tenantId; }
            set { _tenantId = value; OnPropertyChanged(); }
        }

        public bool IsServerMultiTenant
        {
            get { return _isServerMultiTenant; }
            set { _isServerMultiTenant = value; OnPropertyChanged(); }
        }

        public bool IsServerTemporarilyDisabled { get; set; }

        /// <summary>
        /// Signs in with the page's values and gives back the server's configuration, which the
        /// options apply on OK; a refusal or a server that cannot be used is shown as a message
        /// (null).
        /// </summary>
        public async Task<Profile> Authenticate()
        {
            var profile = ApplyTo(ProfileConfigurationService.Current.Profile.Copy());
            var userName = UserName;
            var password = Password;
            var status = await Task.Run(() => ServerService.Instance.DownloadConfigurationForUser(profile, userName, password));
            if (status.Result)
            {
                return ServerService.Instance.GetDownloadedProfile();
            }
            var refused = status.HttpStatusCode == HttpStatusCode.Unauthorized || status.HttpStatusCode == HttpStatusCode.NotFound;
            EventManager.ShowCustomErrorMessage(
                refused ? LanguageService.Current.CredentialDialogInvalidCredentials : LanguageService.Current.MainWindowStatusServerUnreachable,
                LanguageService.Current.ServerControlHeader,
                this);
            return null;
        }

        /// <summary>Writes the page's values into the profile in use and saves it.</summary>
        public void Save()
        {
            ProfileConfigurationService.Current.SaveProfile(ApplyTo(ProfileConfigurationService.Current.Profile));
        }

        /// <summary>Forgets the sign-in typed on the page.</summary>
        public void Reset()
        {
            UserName = null;
            Password = null;
        }

        private Profile ApplyTo(Profile profile)
        {
            profile.IsConsoleManegedByServer = IsConsoleManagedByServer;
            profile.Aco4XWepApiPath = ApplicationConfigurationService.Current.serverhttp + Aco4XWepApiPath;
            profile.IsServerMultiTenant = IsServerMultiTenant;
            profile.TenantId = TenantId ?? string.Empty;
            if (IsConsoleManagedByServer)
            {
                profile.IsServerTemporarilyDisabled = false;
            }
            return profile;
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
