using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Exchange;

namespace Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials
{
    /// <summary>
    /// The tabs of speed dials and the monitoring of their numbers: the JTAPI helper watches each
    /// number and reports whether it is busy and where its calls are forwarded, which every speed
    /// dial of the number then shows. The state is handled on the thread of the helper's events.
    /// </summary>
    public class SpeedDialCollection
    {
        private static readonly SpeedDialCollection Instance = new SpeedDialCollection();

        private readonly object _lock = new object();
        private readonly List<BaseSpeedDialDataContext> _tabs = new List<BaseSpeedDialDataContext>();
        private readonly Dictionary<string, bool> _busy = new Dictionary<string, bool>();
        private readonly Dictionary<string, KeyValuePair<CallForwardStates, string>> _forwards = new Dictionary<string, KeyValuePair<CallForwardStates, string>>();
        private HashSet<string> _watched = new HashSet<string>();
        private bool _isMonitoring;
        // The thread the tabs are made on (the window's), where the presence is shown.
        private SynchronizationContext _context;

        private SpeedDialCollection()
        {
            ExchangeService.StatusesChanged += (sender, e) => _context.PostOrRun(ShowPresence);
        }

        public static SpeedDialCollection GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Starts the monitoring anew: the states known so far are dropped, and the helper watches
        /// no number until MonitorSpeedDials.
        /// </summary>
        public Task Initialize()
        {
            lock (_lock)
            {
                _busy.Clear();
                _forwards.Clear();
                _watched.Clear();
                _isMonitoring = false;
            }
            return Task.CompletedTask;
        }

        internal void Register(BaseSpeedDialDataContext tab)
        {
            lock (_lock)
            {
                _context = SynchronizationContext.Current;
                _tabs.Add(tab);
            }
        }

        internal void Unregister(BaseSpeedDialDataContext tab)
        {
            lock (_lock)
            {
                _tabs.Remove(tab);
            }
            Update();
        }

        /// <summary>
        /// Adds the speed dial to the tab its Title names.
        /// </summary>
        internal void AddToTab(SpeedDial speedDial)
        {
            SpeedDialDataContext tab;
            lock (_lock)
            {
                tab = _tabs.OfType<SpeedDialDataContext>().FirstOrDefault(t => t.Header == speedDial.Title);
            }
            tab?.AddDropped(speedDial);
        }

        /// <summary>
        /// Shows the known states on every speed dial and, while the monitoring runs, has the
        /// helper watch the numbers that came (and tell where their calls are forwarded) and no
        /// longer those that went.
        /// </summary>
        internal void Update()
        {
            lock (_lock)
            {
                List<SpeedDial> speedDials = SpeedDials();
                foreach (SpeedDial speedDial in speedDials)
                {
                    Show(speedDial);
                }
                if (!_isMonitoring)
                {
                    return;
                }
                var numbers = Numbers(speedDials);
                foreach (string number in numbers.Except(_watched))
                {
                    CUCMCommandManager.WatchNumber(number);
                    CUCMCommandManager.AskCallForward(number);
                }
                foreach (string number in _watched.Except(numbers))
                {
                    CUCMCommandManager.UnwatchNumber(number);
                }
                _watched = numbers;
            }
        }

        /// <summary>
        /// Has the helper watch the number of every speed dial.
        /// </summary>
        internal void Monitor()
        {
            lock (_lock)
            {
                _isMonitoring = true;
                _watched = Numbers(SpeedDials());
                WatchAgain();
            }
        }

        /// <summary>
        /// Has a helper that knows no watched number yet watch them.
        /// </summary>
        internal void WatchAgain()
        {
            lock (_lock)
            {
                foreach (string number in _watched)
                {
                    CUCMCommandManager.WatchNumber(number);
                }
            }
        }

        /// <summary>
        /// Asks the helper where the calls of every watched number are forwarded.
        /// </summary>
        internal void AskCallForward()
        {
            lock (_lock)
            {
                foreach (string number in _watched)
                {
                    CUCMCommandManager.AskCallForward(number);
                }
            }
        }

        internal void SetState(string number, bool isBusy)
        {
            lock (_lock)
            {
                _busy[number] = isBusy;
                foreach (SpeedDial speedDial in SpeedDials().Where(s => s.Number == number))
                {
                    Show(speedDial);
                }
            }
        }

        internal void SetCallForward(string number, CallForwardStates state, string destination)
        {
            lock (_lock)
            {
                _forwards[number] = new KeyValuePair<CallForwardStates, string>(state, destination);
                foreach (SpeedDial speedDial in SpeedDials().Where(s => s.Number == number))
                {
                    Show(speedDial);
                }
            }
        }

        /// <summary>
        /// Has every speed dial show the Exchange presence read last.
        /// </summary>
        private void ShowPresence()
        {
            lock (_lock)
            {
                foreach (SpeedDialVM speedDial in SpeedDials().OfType<SpeedDialVM>())
                {
                    speedDial.OnExchangeStatusChanged();
                }
            }
        }

        private List<SpeedDial> SpeedDials()
        {
            return _tabs.SelectMany(t => t.GetStoredSpeedDials()).ToList();
        }

        private static HashSet<string> Numbers(IEnumerable<SpeedDial> speedDials)
        {
            return new HashSet<string>(speedDials.Select(s => s.Number).Where(n => !string.IsNullOrEmpty(n)));
        }

        /// <summary>
        /// Shows the known state of the speed dial's number; a number not reported yet is idle and
        /// not forwarded.
        /// </summary>
        private void Show(SpeedDial speedDial)
        {
            bool isBusy;
            KeyValuePair<CallForwardStates, string> forward;
            speedDial.IsBusy = speedDial.Number != null && _busy.TryGetValue(speedDial.Number, out isBusy) && isBusy;
            if (speedDial.Number == null || !_forwards.TryGetValue(speedDial.Number, out forward))
            {
                forward = new KeyValuePair<CallForwardStates, string>(CallForwardStates.NotEnabled, null);
            }
            speedDial.CallForwardState = forward.Key;
            speedDial.CallForwardDestination = forward.Value;
            LanguageService.Current.ApplyCallForwardStatus(speedDial);
        }
    }
}
