// Stand-in for the call manager's state of the numbers the console watches (its speed dials): a
// number is busy while it takes part in a call, and its calls may be forwarded (set with the
// console command "forward").
using System.Collections.Generic;
using System.Linq;

namespace PhoneSystem
{
    public partial class CallManager
    {
        private const string VoiceMail = "voicemail";

        // The watched numbers, with the state the console was last told (true: busy).
        private readonly Dictionary<string, bool> _watched = new Dictionary<string, bool>();

        // Where the calls of a number are forwarded: a number, or VoiceMail.
        private readonly Dictionary<string, string> _forwards = new Dictionary<string, string>();

        /// <summary>
        /// Forwards the calls of the number to destination ("voicemail" for its voicemail), or no
        /// more without one (the console command "forward").
        /// </summary>
        public string Forward(string number, string destination)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(destination))
                    _forwards.Remove(number);
                else
                    _forwards[number] = destination;
                if (_watched.ContainsKey(number))
                    SendForward(number);
                return string.IsNullOrEmpty(destination) ? number + " is not forwarded." : number + " is forwarded to " + destination + ".";
            }
        }

        private void Watch(string command, string number)
        {
            switch (command)
            {
                case "WATCH":
                    _watched[number] = IsBusy(number);
                    Send("NUMBERSTATE", number, _watched[number] ? "BUSY" : "IDLE");
                    break;
                case "UNWATCH":
                    _watched.Remove(number);
                    break;
                default:
                    SendForward(number);
                    break;
            }
        }

        /// <summary>
        /// Tells the console the watched numbers whose state changed.
        /// </summary>
        private void PublishWatched()
        {
            foreach (var number in _watched.Keys.ToList())
            {
                var busy = IsBusy(number);
                if (busy == _watched[number])
                    continue;
                _watched[number] = busy;
                Send("NUMBERSTATE", number, busy ? "BUSY" : "IDLE");
            }
        }

        private bool IsBusy(string number)
        {
            return _calls.Any(c => c.Parties.Any(p => p.Number == number));
        }

        private void SendForward(string number)
        {
            string destination;
            if (!_forwards.TryGetValue(number, out destination))
                Send("CALLFORWARD", number, "NONE", string.Empty);
            else if (destination == VoiceMail)
                Send("CALLFORWARD", number, "VOICEMAIL", string.Empty);
            else
                Send("CALLFORWARD", number, "NUMBER", destination);
        }
    }
}
