using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Services.Operator.CallQueueStatus
{
    /// <summary>
    /// The calls waiting in the queues of the profile's hunt pilots, read every RefreshInterval
    /// from the real-time server of the profile (RealTimeServerUrl, with its user and password by
    /// basic authentication): GET {url}/realtime/huntpilots/{pilot}/queue answers
    /// &lt;queue&gt;&lt;call caller="…" since="…" /&gt;…&lt;/queue&gt;, oldest first, since in UTC. The
    /// list is changed on the synchronization context of the thread that called Start (the UI
    /// thread in the program); InitCallQueueStatus starts it anew and ClearCounters empties it.
    /// </summary>
    public class CallQueueStatusService
    {
        private const int RefreshInterval = 2000;
        private const int RequestTimeout = 10000;

        private readonly object _lock = new object();
        private Timer _timer;
        private SynchronizationContext _context;
        private bool _isFailing;

        private CallQueueStatusService()
        {
            EventManager.ClearCountersEvent += (sender, e) => QueuedCalls.Clear();
            EventManager.InitCallQueueStatusEvent += (sender, e) => Start();
        }

        public static CallQueueStatusService Current { get; } = new CallQueueStatusService();

        /// <summary>
        /// Raised with a failed read (refused user, unreachable server) when the reads begin to fail.
        /// </summary>
        public static event EventHandler<ErrorEventArgs> ExceptionEventHandler;

        public ObservableCollection<QueuedCall> QueuedCalls { get; } = new ObservableCollection<QueuedCall>();

        /// <summary>
        /// Empties the list and reads the queues now and then every RefreshInterval, when the
        /// profile names hunt pilots.
        /// </summary>
        public void Start()
        {
            Stop();
            QueuedCalls.Clear();
            if (ProfileConfigurationService.Current.Profile.HuntPilots.Count == 0)
                return;
            lock (_lock)
            {
                _context = SynchronizationContext.Current;
                _isFailing = false;
                _timer = new Timer(Refresh);
                _timer.Change(0, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Refresh(object timer)
        {
            var profile = ProfileConfigurationService.Current.Profile;
            var calls = new List<QueuedCall>();
            Exception failure = null;
            foreach (var pilot in profile.HuntPilots)
            {
                try
                {
                    calls.AddRange(Read(profile.RealTimeServerUrl, profile.RealTimeServerUsername, profile.RealTimeServerPassword, pilot));
                }
                catch (Exception ex) when (ex is WebException || ex is XmlException || ex is FormatException || ex is NotSupportedException || ex is InvalidCastException)
                {
                    failure = new WebException("The queue of the hunt pilot " + pilot + " could not be read from " + profile.RealTimeServerUrl + ": " + ex.Message, ex);
                }
            }
            lock (_lock)
            {
                if (timer != _timer)
                    return;
                if (failure != null && !_isFailing)
                {
                    Logger.Log(failure.Message, Logger.LEVEL.ERROR);
                    ExceptionEventHandler?.Invoke(this, new ErrorEventArgs(failure));
                }
                _isFailing = failure != null;
                _context.PostOrRun(() => Show(timer, calls));
                _timer.Change(RefreshInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// The list takes the calls read, unless the service was stopped or started anew meanwhile.
        /// </summary>
        private void Show(object timer, List<QueuedCall> calls)
        {
            if (timer != _timer)
                return;
            QueuedCalls.Clear();
            foreach (var call in calls.OrderBy(c => c.Time))
                QueuedCalls.Add(call);
        }

        private static IEnumerable<QueuedCall> Read(string url, string user, string password, string pilot)
        {
            var http = (HttpWebRequest)WebRequest.Create(new Uri((url ?? string.Empty).TrimEnd('/') + "/realtime/huntpilots/" + Uri.EscapeDataString(pilot) + "/queue"));
            http.Timeout = RequestTimeout;
            http.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            using (var response = http.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                var status = LanguageService.Current.QueuedCallsCounterHuntPilot + " " + pilot;
                return XDocument.Load(stream).Root.Elements("call").Select(c => new QueuedCall
                {
                    Time = DateTime.Parse((string)c.Attribute("since"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime(),
                    Caller = (string)c.Attribute("caller"),
                    Status = status
                }).ToList();
            }
        }
    }
}
