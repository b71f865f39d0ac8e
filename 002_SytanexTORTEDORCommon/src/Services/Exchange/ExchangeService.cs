using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Config;
using Ews = Microsoft.Exchange.WebServices.Data;

namespace Sytanex.TORTEDOR.Services.Exchange
{
    /// <summary>
    /// The contacts' presence: the free/busy state of each mail address that was asked for,
    /// read through StatusService every ExchangeRefreshInterval seconds of the application
    /// settings while the timer runs.
    /// </summary>
    public static class ExchangeService
    {
        private static readonly ConcurrentDictionary<string, string> Statuses = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static Timer _timer;

        /// <summary>
        /// Raised after the states were read.
        /// </summary>
        public static event EventHandler StatusesChanged;

        /// <summary>
        /// The last state read of the address; null before it was read or when the server has no
        /// mailbox of it. From now on the address is read too.
        /// </summary>
        public static string GetStatus(string mail)
        {
            return string.IsNullOrEmpty(mail) ? null : Statuses.GetOrAdd(mail, (string)null);
        }

        public static void StartTimer()
        {
            StopTimer();
            var interval = TimeSpan.FromSeconds(ApplicationConfigurationService.Current.ExchangeRefreshInterval);
            _timer = new Timer(state => RefreshLogged(), null, TimeSpan.Zero, interval);
        }

        public static void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Reads the states of the addresses asked for.
        /// </summary>
        public static void Refresh()
        {
            var statuses = StatusService.GetStatuses(Statuses.Keys.ToList());
            foreach (var mail in Statuses.Keys)
            {
                string status;
                Statuses[mail] = statuses.TryGetValue(mail, out status) ? status : null;
            }
            StatusesChanged?.Invoke(null, EventArgs.Empty);
        }

        internal static void RefreshLogged()
        {
            try
            {
                Refresh();
            }
            catch (Ews.ServiceRequestException ex)
            {
                Logger.Log("The Exchange presence could not be read", Logger.LEVEL.ERROR, ex);
            }
        }
    }
}
