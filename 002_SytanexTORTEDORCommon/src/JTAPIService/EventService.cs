using System;
using System.Threading.Tasks;
using Sytanex.Logging;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Services.Java;

namespace Sytanex.TORTEDOR.JTAPIService
{
    /// <summary>
    /// Brings the JTAPI service back after the link to the helper was lost.
    /// </summary>
    public static class EventService
    {
        /// <summary>
        /// Starts the helper again if it no longer runs and connects to it anew; the connection is
        /// made on the caller's thread, so the events come there.
        /// </summary>
        public static async Task StartJTAPIService()
        {
            if (await Task.Run(() => JavaLauncher.StartJava(AppDomain.CurrentDomain.BaseDirectory)))
                JTAPIProcessor.Instance.StartListening();
            else
                Logger.Log("The JTAPI service could not be started again.", Logger.LEVEL.ERROR);
        }
    }
}
