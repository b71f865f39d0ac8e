using System;
using System.Net.Http;
using System.Threading.Tasks;
using Sytanex.Logging;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Profiles;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Services.Server.UpdateManager
{
    /// <summary>
    /// Asks the management server for the console's newest version (api/update).
    /// </summary>
    public class UpdateManager
    {
        private UpdateManager()
        {
        }

        public static UpdateManager Instance { get; } = new UpdateManager();

        /// <summary>
        /// Raises EventManager.UpdateAvailableEvent with what the profile's server offers, on the
        /// caller's thread; a failure is logged.
        /// </summary>
        public async Task GetUpdateFromServer(Profile profile)
        {
            try
            {
                var update = await ServerService.Instance.RequestAsync(HttpMethod.Get, "api/update");
                var version = (string)update.Element("Version");
                EventManager.RaiseUpdateAvailable(new UpdateInfoEventArg
                {
                    // The console's libraries carry its version.
                    IsUpdateAvailable = new Version(version) > typeof(UpdateManager).Assembly.GetName().Version,
                    Version = version,
                    Url = (string)update.Element("Url")
                });
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("Update information could not be read from " + profile.Aco4XWepApiPath + ": " + ex.Message, Logger.LEVEL.ERROR);
            }
        }
    }
}
