using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.TORTEDOR.Services.Profiles;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Services.Server
{
    /// <summary>
    /// The client of the management server at the profile's Aco4XWepApiPath (HTTP, XML answers).
    /// A sign-in (POST api/login) gives a token that the other requests carry as a bearer token;
    /// the operator's configuration comes from GET api/configuration.
    /// </summary>
    public class ServerService
    {
        /// <summary>The version of the server's interface this console speaks.</summary>
        private const string ApiVersion = "1";

        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly XmlSerializer ConfigSerializer = new XmlSerializer(typeof(OperatorsConfig));

        private Profile _profile;

        private ServerService()
        {
        }

        public static ServerService Instance { get; } = new ServerService();

        /// <summary>The configuration downloaded last; null before a sign-in.</summary>
        public OperatorsConfig OperatorsConfig { get; private set; }

        /// <summary>The server signed in on, with a closing slash; null before a sign-in.</summary>
        internal Uri Address { get; private set; }

        /// <summary>The token of the session; null when signed out.</summary>
        internal string Token { get; private set; }

        /// <summary>
        /// Signs the user in on the profile's server and downloads the configuration. Every
        /// failure comes back as the status (HttpStatusCode 0 when no answer came) and leaves the
        /// session found as it was.
        /// </summary>
        public RequestStatus DownloadConfigurationForUser(Profile profile, string username, string password)
        {
            var status = new RequestStatus();
            var address = Address;
            var token = Token;
            try
            {
                Address = new Uri(profile.Aco4XWepApiPath.TrimEnd('/') + "/");
                Token = null;
                var fields = new Dictionary<string, string>
                {
                    { "username", username },
                    { "password", password },
                    { "tenant", profile.IsServerMultiTenant ? profile.TenantId ?? string.Empty : string.Empty }
                };
                using (var response = SendAsync(HttpMethod.Post, "api/login", new FormUrlEncodedContent(fields)).GetAwaiter().GetResult())
                {
                    status.HttpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                        return status;
                    var login = XElement.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    status.IsServerCompatible = (string)login.Element("ApiVersion") == ApiVersion;
                    if (!status.IsServerCompatible)
                        return status;
                    Token = (string)login.Element("Token");
                    status.LicenseKey = (string)login.Element("LicenseKey");
                }
                var config = RequestAsync(HttpMethod.Get, "api/configuration").GetAwaiter().GetResult();
                OperatorsConfig = (OperatorsConfig)ConfigSerializer.Deserialize(config.CreateReader());
                _profile = profile;
                status.Result = true;
            }
            catch (Exception ex)
            {
                Logger.Log("Sign-in on the management server failed: " + ex.Message, Logger.LEVEL.ERROR);
            }
            finally
            {
                if (!status.Result)
                {
                    Address = address;
                    Token = token;
                }
            }
            return status;
        }

        /// <summary>
        /// The downloaded profile, with the server connection it was signed in with and, without a
        /// language of its own, the one in use; null when none was downloaded.
        /// </summary>
        public Profile GetDownloadedProfile()
        {
            var profile = OperatorsConfig?.Profile;
            if (profile == null)
                return null;
            profile.IsConsoleManegedByServer = _profile.IsConsoleManegedByServer;
            profile.IsServerTemporarilyDisabled = _profile.IsServerTemporarilyDisabled;
            profile.Aco4XWepApiPath = _profile.Aco4XWepApiPath;
            profile.IsServerMultiTenant = _profile.IsServerMultiTenant;
            profile.TenantId = _profile.TenantId;
            if (string.IsNullOrEmpty(profile.Culture))
                profile.Culture = ProfileConfigurationService.Current.Profile.Culture;
            return profile;
        }

        /// <summary>
        /// Makes the downloaded profile the one in use and has the program reload it.
        /// </summary>
        public bool SaveConfig()
        {
            var profile = GetDownloadedProfile();
            if (profile == null || !ProfileConfigurationService.Current.SaveProfile(profile))
                return false;
            EventManager.ReloadProfile();
            return true;
        }

        /// <summary>
        /// Asks the licence server for a licence on the key the server handed out; only a licence
        /// that passes the licence check is taken.
        /// </summary>
        public LicenseCheckStates AuthenticateServerLicenseKey(RequestStatus status)
        {
            return LicenseService.Current.GenerateVolumeLicense(status.LicenseKey, new LicenseRequest());
        }

        /// <summary>
        /// Tells the server that the operator has ended (the console closes) and ends the session.
        /// </summary>
        public async Task EndOperatorAsync()
        {
            try
            {
                await RequestAsync(HttpMethod.Post, "api/logout").ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("The management server was not told of the operator's end: " + ex.Message, Logger.LEVEL.ERROR);
            }
            Token = null;
        }

        /// <summary>
        /// A request of the session; its XML answer, or null when the answer is empty. Throws
        /// HttpRequestException when the server cannot be asked, refuses or gives no XML.
        /// </summary>
        internal async Task<XElement> RequestAsync(HttpMethod method, string path)
        {
            if (Address == null)
                throw new HttpRequestException("Not signed in on the management server.");
            try
            {
                using (var response = await SendAsync(method, path, null).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return text.Length == 0 ? null : XElement.Parse(text);
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is XmlException)
            {
                throw new HttpRequestException(path + ": " + ex.Message, ex);
            }
        }

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content)
        {
            var request = new HttpRequestMessage(method, new Uri(Address, path)) { Content = content };
            if (Token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
            return Http.SendAsync(request);
        }
    }
}
