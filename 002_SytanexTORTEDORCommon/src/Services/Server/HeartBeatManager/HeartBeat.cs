using System.Net.Http;
using System.Threading;
using Sytanex.Logging;

namespace Sytanex.TORTEDOR.Services.Server.HeartBeatManager
{
    /// <summary>
    /// Tells the management server every half minute that the operator's console runs
    /// (POST api/heartbeat); the first call of Instance starts it.
    /// </summary>
    public class HeartBeat
    {
        private const int Interval = 30000;

        private static readonly object _lock = new object();
        private static HeartBeat _instance;

        private readonly Timer _timer;

        private HeartBeat()
        {
            _timer = new Timer(Beat, null, 0, Interval);
        }

        public static HeartBeat Instance()
        {
            lock (_lock)
            {
                return _instance ?? (_instance = new HeartBeat());
            }
        }

        private static async void Beat(object state)
        {
            try
            {
                await ServerService.Instance.RequestAsync(HttpMethod.Post, "api/heartbeat").ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("Heartbeat to the management server failed: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }
    }
}
