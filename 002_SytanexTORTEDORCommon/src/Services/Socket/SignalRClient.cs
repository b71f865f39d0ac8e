using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Sytanex.Logging;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Services.Server;
using Sytanex.TORTEDOR.Services.Server.SpeedDialManager;

namespace Sytanex.TORTEDOR.Services.Socket
{
    /// <summary>
    /// Listens to the management server's messages: the hub ConsoleHub of its ASP.NET SignalR
    /// endpoint ({server}/signalr), joined with the session's token.
    /// </summary>
    public class SignalRClient
    {
        private const string HubName = "ConsoleHub";

        private HubConnection _connection;

        private SignalRClient()
        {
        }

        public static SignalRClient Instance { get; } = new SignalRClient();

        /// <summary>
        /// Connects; SpeedDialsChanged has the speed dials read again and shown anew. A failure is
        /// logged and the console runs on without the messages.
        /// </summary>
        public async Task StartListening()
        {
            _connection?.Stop();
            _connection = new HubConnection(ServerService.Instance.Address.ToString(), new Dictionary<string, string> { { "token", ServerService.Instance.Token } });
            var hub = _connection.CreateHubProxy(HubName);
            hub.On("SpeedDialsChanged", async () =>
            {
                await SpeedDialManager.Instance.GetAllSpeedDialsFromServer();
                EventManager.RaiseSpeedDialsChanged();
            });
            try
            {
                await _connection.Start();
            }
            catch (Exception ex)
            {
                Logger.Log("Messages of the management server cannot be received: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }
    }
}
