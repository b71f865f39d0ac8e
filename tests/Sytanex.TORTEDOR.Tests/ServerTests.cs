/*
 * Drives the server-managed console against a ManagementServer.Server run in-process on a free
 * loopback port. Each test points the application configuration and a Profile at that address,
 * signs in through ServerService, and then exercises profile download, speed dials, deletion
 * notices pushed by the server, and updates. The singletons ServerService, SpeedDialManager,
 * UpdateManager and ProfileConfigurationService keep state between calls, so a test signs in
 * before it uses the others. The LocalData collection keeps these tests from running in parallel
 * with the other classes that reconfigure the same global services.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Linq;
using Sytanex.TORTEDOR.Collections.Options;
using Sytanex.TORTEDOR.Collections.Windows;
using Sytanex.TORTEDOR.Services.SpeedDial;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.Server;
using Sytanex.TORTEDOR.Services.Server.SpeedDialManager;
using Sytanex.TORTEDOR.Services.Server.UpdateManager;
using Sytanex.TORTEDOR.Services.Socket;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The server-managed console against the management-server stand-in, started in the test on a
    /// free port of 127.0.0.1 and answering from its ManagementData; the profile and data folders
    /// are temporary.
    /// </summary>
    [Collection("LocalData")]
    public class ServerTests : IDisposable
    {
        private const string User = "operator";
        private const string Password = "operator-secret";

        /// <summary>
        /// A fresh folder for each test instance. It serves as both the local and the roaming data
        /// directory and is deleted in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor redirects the profile file, so Dispose can point the
        /// shared service back at it.
        /// </summary>
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly string _address;
        private readonly ManagementServer.Server _server;
        private readonly Profile _profile;

        public ServerTests()
        {
            _address = "http://127.0.0.1:" + StandIns.FreePort();
            // InternetCheckUrl and LicenseServerUrl point at the in-process server, so the
            // console's checks are answered locally.
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", _folder },
                { "RoamDataDir", _folder },
                { "InternetCheckUrl", _address + "/" },
                { "LicenseServerUrl", _address + "/license/" }
            });
            // Profile saves in these tests land in the temporary folder instead of the real
            // profile file.
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            // Marked as server-managed, with the in-process server as Aco4XWepApiPath; the
            // download test expects this address back.
            _profile = new Profile { IsConsoleManegedByServer = true, Aco4XWepApiPath = _address };
            _server = new ManagementServer.Server(_address + "/");
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            ProfileConfigurationService.Current.mPath = _profilePath;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Signs in with the fixed operator credentials and fails the test at once if the server
        /// refuses them. Later calls rely on the session this leaves in ServerService.
        /// </summary>
        private void SignIn()
        {
            Assert.True(ServerService.Instance.DownloadConfigurationForUser(_profile, User, Password).Result);
        }

        [Fact]
        public async Task TheServerPagesDownloadLeavesTheProfileInUseUntilTheOptionsApplyIt()
        {
            // Saved first, so the assertion below can show that Authenticate did not replace the
            // profile in use.
            ProfileConfigurationService.Current.SaveProfile(_profile);
            var page = new ServerDataContext { IsConsoleManagedByServer = true, Aco4XWepApiPath = _address, UserName = User, Password = Password };

            // Authenticate hands back the downloaded profile rather than installing it.
            var downloaded = await page.Authenticate();

            Assert.Same(_profile, ProfileConfigurationService.Current.Profile);
            Assert.Equal(("SEP0011AA220001", _address), (downloaded.MonitoredDevice, downloaded.Aco4XWepApiPath));
        }

        [Fact]
        public async Task AWrongPasswordIsRefusedAndTheSessionSignedInGoesOn()
        {
            SignIn();
            // A wrong password gives Result false with 401 Unauthorized, while IsServerCompatible
            // stays true.
            var refused = ServerService.Instance.DownloadConfigurationForUser(_profile, User, "wrong");
            Assert.False(refused.Result);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.HttpStatusCode);
            Assert.True(refused.IsServerCompatible);

            // An update offer after the refusal shows that the earlier sign-in still authorizes
            // calls.
            UpdateInfoEventArg offered = null;
            EventHandler<UpdateInfoEventArg> onUpdate = (sender, e) => offered = e;
            EventManager.UpdateAvailableEvent += onUpdate;
            await UpdateManager.Instance.GetUpdateFromServer(_profile);
            EventManager.UpdateAvailableEvent -= onUpdate;
            Assert.NotNull(offered);
        }

        [Fact]
        public void TheDownloadedConfigurationBecomesTheProfileInUse()
        {
            var reloaded = false;
            // The event is static, so the handler is removed in finally even if a step throws.
            EventHandler onReload = (sender, e) => reloaded = true;
            EventManager.ReloadProfileEvent += onReload;
            try
            {
                // A local profile with a language, to show that SaveConfig keeps it when the
                // server's copy has none.
                ProfileConfigurationService.Current.SaveProfile(new Profile { Culture = "fr-FR" });
                SignIn();
                // As a profile stored on the server without a language.
                ServerService.Instance.OperatorsConfig.Profile.Culture = null;
                // SaveConfig combines the signed-in operator's configuration with the profile in
                // use and writes it to the redirected profile file.
                Assert.True(ServerService.Instance.SaveConfig());
            }
            finally
            {
                EventManager.ReloadProfileEvent -= onReload;
            }

            Assert.True(reloaded);
            Assert.Equal("op-1", ServerService.Instance.OperatorsConfig.op.Id);
            var profile = ProfileConfigurationService.Current.Profile;
            // The AXL settings and the device come from the server. Culture stays fr-FR from the
            // local profile because the server's value is null.
            Assert.Equal(("127.0.0.1", "axladmin", "SEP0011AA220001", "fr-FR"), (profile.AxlPrimaryUrl, profile.AxlUserName, profile.MonitoredDevice, profile.Culture));
            Assert.True(profile.IsConsoleManegedByServer);
            Assert.Equal(_address, profile.Aco4XWepApiPath);
            Assert.True(File.Exists(ProfileConfigurationService.Current.mPath));
        }

        [Fact]
        public async Task SpeedDialsComeFromTheServerWhereAnOwnTabIsDeleted()
        {
            SignIn();

            // Fills SpeedDialManager.Tabs from the server; as the assertions below show, it also
            // writes them to the local speed-dial file.
            await SpeedDialManager.Instance.GetAllSpeedDialsFromServer();
            var tabs = SpeedDialManager.Instance.Tabs;
            Assert.Equal(new[] { ("sd-1", "op-1", "Reception"), ("sd-2", "op-2", "Night desk") }, tabs.Select(t => (t.Id, t.Owner, t.Title)));
            var speedDial = tabs[0].SpeedDials[0];
            Assert.Equal(("Back office", "1002", "Administration", "Internal"), (speedDial.Name, speedDial.Number, speedDial.Department, speedDial.Partition));
            Assert.Equal(new[] { "Reception", "Night desk" }, SpeedDialService.LoadSpeedDials().SpeedDialTabs.Select(t => t.Title));

            // Deletes this operator's own tab on the server; the fetch after it shows sd-1 gone.
            await SpeedDialManager.Instance.DeleteSpeedDialFromServer("sd-1");
            await SpeedDialManager.Instance.GetAllSpeedDialsFromServer();
            Assert.Equal(new[] { "sd-2" }, SpeedDialManager.Instance.Tabs.Select(t => t.Id));
        }

        [Fact]
        public async Task ATabDeletedByAnotherOperatorReachesTheConsoleAsAServerMessage()
        {
            SignIn();
            // Tabs are loaded before listening, so there is an sd-2 for the server's message to
            // remove.
            await SpeedDialManager.Instance.GetAllSpeedDialsFromServer();
            await SignalRClient.Instance.StartListening();

            using (var http = new HttpClient())
            {
                // A second operator signs in over plain HTTP and reads its bearer token from the
                // Token element of the XML reply.
                var login = await http.PostAsync(_address + "/api/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "night" }, { "password", "night-secret" } }));
                var token = (string)XElement.Parse(await login.Content.ReadAsStringAsync()).Element("Token");
                var delete = new HttpRequestMessage(HttpMethod.Delete, _address + "/api/speeddials/sd-2");
                delete.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                (await http.SendAsync(delete)).EnsureSuccessStatusCode();
            }

            // The removal arrives asynchronously. The loop polls up to 50 times at 100 ms, about 5
            // seconds, and stops as soon as only one tab is left.
            for (var wait = 0; wait < 50 && SpeedDialManager.Instance.Tabs.Count > 1; wait++)
                await Task.Delay(100);
            Assert.Equal(new[] { "sd-1" }, SpeedDialManager.Instance.Tabs.Select(t => t.Id));
        }

        [Fact]
        public async Task AnUpdateOfferedByTheServerIsAnnouncedAndDownloaded()
        {
            SignIn();
            UpdateInfoEventArg offered = null;
            EventHandler<UpdateInfoEventArg> onUpdate = (sender, e) => offered = e;
            EventManager.UpdateAvailableEvent += onUpdate;
            try
            {
                await UpdateManager.Instance.GetUpdateFromServer(_profile);
            }
            finally
            {
                EventManager.UpdateAvailableEvent -= onUpdate;
            }

            // offered is non-null here only if GetUpdateFromServer raised the event before
            // returning; otherwise this line throws.
            Assert.True(offered.IsUpdateAvailable);
            Assert.Equal("1.1.0.0", offered.Version);

            // UpdateDataContext downloads into the data folder. The file must match, byte for
            // byte, the installer kept under ManagementData/Updates in the test output.
            await new UpdateDataContext(offered).DownloadUpdate();
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ManagementData", "Updates", "TORTEDORSetup.msi")),
                File.ReadAllBytes(Path.Combine(_folder, "TORTEDORSetup.msi")));
        }
    }
}
