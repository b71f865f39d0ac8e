// Stand-in for the call manager and the JTAPI helper: the phones (the lines the console monitors),
// the calls between them and outside numbers, and the park numbers. A dialled number that is a
// monitored line rings there; any other number is an outside party, which answers after a moment.
// The users, phones and lines are those of AxlData.xml: the provider opens for a user of it with
// its password, and only the lines and phones it has can be monitored or sent a text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PhoneSystem
{
    /// <summary>
    /// Every member runs under one lock. Each change ends in Publish, which compares what every
    /// monitored line sees with what the console was last told and sends the difference as events.
    /// </summary>
    public partial class CallManager
    {
        public const string ParkPartition = "Park";

        private const int FirstParkNumber = 7000;
        private const int ParkNumberCount = 20;
        /// <summary>
        /// Every outside number answers on its own after this many milliseconds in this stub,
        /// whereas on a real call manager an outside party keeps ringing until someone there picks
        /// up.
        /// </summary>
        private const int OutsideAnswerDelay = 300;
        private const string DtmfDigits = "0123456789*#ABCD";

        private readonly object _lock = new object();
        private readonly Action<string> _console;
        private readonly XElement _data;
        private readonly List<LineAddress> _lines = new List<LineAddress>();
        private readonly List<PhoneCall> _calls = new List<PhoneCall>();
        private readonly Dictionary<string, View> _announcedCalls = new Dictionary<string, View>();
        private readonly HashSet<string> _announcedParks = new HashSet<string>();
        private Action<string[]> _send;
        private int _nextCallId = 1;
        // The call manager address the console's provider is in service on; null before PROVIDER.
        private string _provider;

        /// <param name="console">Writes a line on the console: commands, events and what a phone shows.</param>
        /// <param name="data">The root of AxlData.xml.</param>
        public CallManager(Action<string> console, XElement data)
        {
            _console = console;
            _data = data;
        }

        /// <summary>
        /// A console connected: it gets the start-up events and then everything the lines see.
        /// </summary>
        public void Connect(Action<string[]> send)
        {
            lock (_lock)
            {
                _send = send;
                _provider = null;
                _announcedCalls.Clear();
                _announcedParks.Clear();
                Send("JAVASTARTED");
                Send("JAVAREADY");
                Publish();
            }
        }

        public void Disconnect(Action<string[]> send)
        {
            lock (_lock)
            {
                if (_send != send)
                    return;
                _send = null;
                _announcedCalls.Clear();
                _announcedParks.Clear();
            }
        }

        /// <summary>
        /// Carries out a command of the console (see JtapiServer.cs); one it cannot carry out is
        /// answered with ERROR.
        /// </summary>
        public void Execute(string[] fields)
        {
            lock (_lock)
            {
                _console("-> " + string.Join(" ", fields));
                try
                {
                    Run(fields);
                }
                catch (CommandException ex)
                {
                    Send("ERROR", ex.Message);
                }
                Publish();
            }
        }

        /// <summary>
        /// Rings a monitored line or a hunt pilot from an outside number (the console command "ring").
        /// </summary>
        public string Ring(string number, string from, string name)
        {
            lock (_lock)
            {
                var line = _lines.FirstOrDefault(l => l.Number == number);
                var pilot = PilotOf(number);
                if (line == null && pilot == null)
                    return "No monitored line or hunt pilot " + number + ".";
                var call = new PhoneCall { Id = _nextCallId++ };
                call.Parties.Add(new Party { Number = from, Name = name, State = PartyState.Dialling });
                if (pilot != null)
                    Offer(call, pilot);
                else
                    call.Parties.Add(new Party { Line = line, Number = number, State = PartyState.Ringing });
                _calls.Add(call);
                Publish();
                return "Call " + call.Id + " from " + from + " rings " + number + ".";
            }
        }

        private void Run(string[] f)
        {
            if (_provider == null && f[0] != "PROVIDER" && f[0] != "MONITOR")
                throw new CommandException("no provider in service");
            switch (f[0])
            {
                case "PROVIDER":
                    Need(f, 4);
                    OpenProvider(f[1], f[2], f[3]);
                    break;
                case "MONITOR":
                    Need(f, 4);
                    Monitor(f[1], f[2], f[3]);
                    break;
                case "UNMONITOR":
                    Need(f, 4);
                    Unmonitor(LineOf(f));
                    break;
                case "MAKECALL":
                    Need(f, 5);
                    Dial(LineOf(f), f[4]);
                    break;
                case "ANSWER":
                    Need(f, 5);
                    Answer(LineOf(f), CallOf(f[4]));
                    break;
                case "END":
                    Need(f, 5);
                    var ended = CallOf(f[4]);
                    ended.Parties.Remove(PartyOf(ended, LineOf(f)));
                    break;
                case "HOLD":
                    Need(f, 5);
                    Switch(PartyOf(CallOf(f[4]), LineOf(f)), PartyState.Connected, PartyState.Held);
                    break;
                case "RESUME":
                    Need(f, 5);
                    Switch(PartyOf(CallOf(f[4]), LineOf(f)), PartyState.Held, PartyState.Connected);
                    break;
                case "TRANSFER":
                    Need(f, 6);
                    Transfer(LineOf(f), CallOf(f[4]), f[5]);
                    break;
                case "DIRECTTRANSFER":
                    Need(f, 6);
                    DirectTransfer(LineOf(f), CallOf(f[4]), CallOf(f[5]));
                    break;
                case "CONSULT":
                    Need(f, 6);
                    Consult(LineOf(f), CallOf(f[4]), f[5]);
                    break;
                case "COMPLETE":
                    Need(f, 6);
                    Complete(LineOf(f), CallOf(f[4]), f[5]);
                    break;
                case "CANCELCONSULT":
                    Need(f, 5);
                    CancelConsult(LineOf(f), CallOf(f[4]));
                    break;
                case "JOIN":
                    Need(f, 6);
                    Join(LineOf(f), CallOf(f[4]), f.Skip(5).Select(CallOf).ToList());
                    break;
                case "PARK":
                    Need(f, 5);
                    Park(LineOf(f), CallOf(f[4]));
                    break;
                case "UNPARK":
                    Need(f, 5);
                    Retrieve(ParkedCallOf(f[4]), LineOf(f), PartyState.Connected);
                    break;
                case "REVERT":
                    Need(f, 2);
                    var parked = ParkedCallOf(f[1]);
                    if (!_lines.Contains(parked.ParkedBy))
                        throw new CommandException("line " + parked.ParkedBy.Number + " is not monitored");
                    Retrieve(parked, parked.ParkedBy, PartyState.Ringing);
                    break;
                case "DTMF":
                    Need(f, 6);
                    Dtmf(LineOf(f), CallOf(f[4]), f[5]);
                    break;
                case "WATCH":
                case "UNWATCH":
                case "FORWARDSTATE":
                    Need(f, 2);
                    Watch(f[0], f[1]);
                    break;
                case "TEXT":
                    Need(f, 5);
                    if (!_data.Elements("device").Any(d => (string)d.Attribute("name") == f[1]))
                        throw new CommandException("no device " + f[1]);
                    // The text only goes to the console in this stub; unlike a real phone system,
                    // no phone display shows it.
                    _console("TEXT on " + f[1] + ": " + f[3] + ": " + f[4]);
                    break;
                default:
                    throw new CommandException("unknown command " + f[0]);
            }
        }

        /// <summary>
        /// The provider opens on this call manager (127.0.0.1) for a user of the data file with its
        /// password.
        /// </summary>
        private void OpenProvider(string address, string user, string password)
        {
            // Only the loopback address is accepted here, whatever the port, while a real provider
            // opens to the call manager at whatever address it is given.
            if (address.Split(':')[0] != "127.0.0.1")
                throw new CommandException("no call manager at " + address);
            if (!HttpStandIn.IsUser(_data, user, password))
                throw new CommandException("the call manager at " + address + " refused the user " + user);
            _provider = address;
            Send("PROVIDERINSERVICE", address);
            Send("PARKREGDONE");
        }

        private void Monitor(string mac, string number, string partition)
        {
            var known = _data.Elements("device").Any(d => (string)d.Attribute("name") == mac
                && d.Elements("line").Any(l => (string)l.Attribute("pattern") == number && (string)l.Attribute("partition") == partition));
            if (_provider == null || !known)
            {
                Send("MONITORFAILED", mac, number, partition, _provider == null ? "no provider in service" : "no line " + number + " in '" + partition + "' on " + mac);
                return;
            }
            var line = _lines.FirstOrDefault(l => l.Number == number && l.Partition == partition);
            if (line == null)
                _lines.Add(new LineAddress { Mac = mac, Number = number, Partition = partition });
            else
                line.Mac = mac;
            Send("LINEMONITORED", mac, number, partition);
        }

        /// <summary>
        /// The line is no phone of the console any more: its parties become outside ones.
        /// </summary>
        private void Unmonitor(LineAddress line)
        {
            _lines.Remove(line);
            foreach (var party in _calls.SelectMany(c => c.Parties).Where(p => p.Line == line))
                party.Line = null;
        }

        private PhoneCall Dial(LineAddress line, string destination)
        {
            if (destination.Length == 0)
                throw new CommandException("no number to call");
            var call = new PhoneCall { Id = _nextCallId++ };
            call.Parties.Add(new Party { Line = line, Number = line.Number, State = PartyState.Dialling });
            var pilot = PilotOf(destination);
            if (pilot != null)
                Offer(call, pilot);
            else
                call.Parties.Add(Reach(destination));
            _calls.Add(call);
            return call;
        }

        /// <summary>
        /// The party a number reaches, ringing: a monitored line, or an outside party that answers
        /// after OutsideAnswerDelay.
        /// </summary>
        private Party Reach(string number)
        {
            var party = new Party { Line = _lines.FirstOrDefault(l => l.Number == number), Number = number, State = PartyState.Ringing };
            if (party.Line == null)
            {
                Task.Delay(OutsideAnswerDelay).ContinueWith(t =>
                {
                    lock (_lock)
                    {
                        var call = _calls.FirstOrDefault(c => c.Parties.Contains(party));
                        if (call == null || party.State != PartyState.Ringing)
                            return;
                        Connect(call, party);
                        Publish();
                    }
                });
            }
            return party;
        }

        private void Answer(LineAddress line, PhoneCall call)
        {
            var party = PartyOf(call, line);
            if (party.State != PartyState.Ringing)
                throw new CommandException("call " + call.Id + " is not ringing on " + line.Number);
            Connect(call, party);
            // A call of a hunt pilot's queue leaves it; the other members' offers end.
            if (call.Pilot != null)
            {
                call.Parties.RemoveAll(p => p.State == PartyState.Ringing);
                call.Pilot = null;
            }
        }

        /// <summary>
        /// A ringing party answered: it and every party still dialling are connected.
        /// </summary>
        private static void Connect(PhoneCall call, Party party)
        {
            party.State = PartyState.Connected;
            foreach (var other in call.Parties.Where(p => p.State == PartyState.Dialling))
                other.State = PartyState.Connected;
        }

        private static void Switch(Party party, PartyState from, PartyState to)
        {
            if (party.State != from)
                throw new CommandException("the call is not " + from.ToString().ToLowerInvariant() + " on " + party.Number);
            party.State = to;
        }

        private void Transfer(LineAddress line, PhoneCall call, string destination)
        {
            var party = PartyOf(call, line);
            if (destination.Length == 0)
                throw new CommandException("no number to transfer to");
            call.Parties[call.Parties.IndexOf(party)] = Reach(destination);
        }

        /// <summary>
        /// The parties of both calls are joined in the first one; the line leaves both.
        /// </summary>
        private void DirectTransfer(LineAddress line, PhoneCall call, PhoneCall other)
        {
            if (call == other)
                throw new CommandException("a call cannot be transferred to itself");
            var party = PartyOf(call, line);
            var otherParty = PartyOf(other, line);
            call.Parties.Remove(party);
            other.Parties.Remove(otherParty);
            call.Parties.AddRange(other.Parties);
            _calls.Remove(other);
        }

        private void Consult(LineAddress line, PhoneCall call, string destination)
        {
            Switch(PartyOf(call, line), PartyState.Connected, PartyState.Held);
            var consult = Dial(line, destination);
            consult.ConsultFor = call.Id;
            consult.ConsultLine = line;
        }

        private PhoneCall ConsultOf(LineAddress line, PhoneCall call)
        {
            var consult = _calls.FirstOrDefault(c => c.ConsultFor == call.Id && c.ConsultLine == line);
            if (consult == null)
                throw new CommandException("no consult call for call " + call.Id + " on " + line.Number);
            return consult;
        }

        private void Complete(LineAddress line, PhoneCall call, string mode)
        {
            if (mode == "TRANSFER")
                DirectTransfer(line, call, ConsultOf(line, call));
            else if (mode == "CONFERENCE")
                Join(line, call, new List<PhoneCall> { ConsultOf(line, call) });
            else
                throw new CommandException("unknown consult mode " + mode);
        }

        private void CancelConsult(LineAddress line, PhoneCall call)
        {
            var consult = ConsultOf(line, call);
            consult.Parties.Remove(PartyOf(consult, line));
            Switch(PartyOf(call, line), PartyState.Held, PartyState.Connected);
        }

        /// <summary>
        /// The other calls' parties join the call; the line leaves them and talks in the call.
        /// </summary>
        private void Join(LineAddress line, PhoneCall call, List<PhoneCall> others)
        {
            var party = PartyOf(call, line);
            if (others.Contains(call))
                throw new CommandException("a call cannot be joined with itself");
            var otherParties = others.Select(o => PartyOf(o, line)).ToList();
            for (var i = 0; i < others.Count; i++)
            {
                others[i].Parties.Remove(otherParties[i]);
                call.Parties.AddRange(others[i].Parties);
                _calls.Remove(others[i]);
            }
            party.State = PartyState.Connected;
        }

        private void Park(LineAddress line, PhoneCall call)
        {
            var party = PartyOf(call, line);
            if (party.State != PartyState.Connected && party.State != PartyState.Held)
                throw new CommandException("call " + call.Id + " is not connected on " + line.Number);
            if (call.ParkNumber != null || call.Parties.Count < 2)
                throw new CommandException("call " + call.Id + " cannot be parked");
            var number = Enumerable.Range(FirstParkNumber, ParkNumberCount)
                .Select(n => n.ToString(CultureInfo.InvariantCulture))
                .FirstOrDefault(n => !_calls.Any(c => c.ParkNumber == n));
            if (number == null)
                throw new CommandException("no free park number");
            call.Parties.Remove(party);
            call.ParkNumber = number;
            call.ParkedBy = line;
        }

        private void Retrieve(PhoneCall call, LineAddress line, PartyState state)
        {
            call.Parties.Add(new Party { Line = line, Number = line.Number, State = state });
            call.ParkNumber = null;
            call.ParkedBy = null;
        }

        private void Dtmf(LineAddress line, PhoneCall call, string digit)
        {
            var party = PartyOf(call, line);
            if (party.State != PartyState.Connected)
                throw new CommandException("call " + call.Id + " is not connected on " + line.Number);
            if (digit.Length != 1 || DtmfDigits.IndexOf(digit[0]) < 0)
                throw new CommandException("not a key tone: " + digit);
            var heard = call.Parties.Where(p => p != party).Select(p => p.Number);
            // The key tone is only written to the console in this stub; no tone reaches the other
            // parties as it would on a real call.
            _console("DTMF " + digit + " on call " + call.Id + " from " + line.Number + " to " + string.Join(", ", heard));
        }

        private static void Need(string[] fields, int count)
        {
            if (fields.Length < count)
                throw new CommandException(fields[0] + " needs " + (count - 1) + " fields");
        }

        private LineAddress LineOf(string[] fields)
        {
            var line = _lines.FirstOrDefault(l => l.Number == fields[2] && l.Partition == fields[3]);
            if (line == null)
                throw new CommandException("line " + fields[2] + " in '" + fields[3] + "' is not monitored");
            return line;
        }

        private PhoneCall CallOf(string id)
        {
            var call = _calls.FirstOrDefault(c => c.Id.ToString(CultureInfo.InvariantCulture) == id);
            if (call == null)
                throw new CommandException("no call " + id);
            return call;
        }

        private PhoneCall ParkedCallOf(string parkNumber)
        {
            var call = _calls.FirstOrDefault(c => c.ParkNumber == parkNumber);
            if (call == null)
                throw new CommandException("no call parked on " + parkNumber);
            return call;
        }

        private static Party PartyOf(PhoneCall call, LineAddress line)
        {
            var party = call.Parties.FirstOrDefault(p => p.Line == line);
            if (party == null)
                throw new CommandException("call " + call.Id + " is not on " + line.Number);
            return party;
        }

        /// <summary>
        /// The party a line (or, for null, the park number) talks to; "Conference" for several. The
        /// offers of a queued call to the other members of its hunt pilot are no parties to it.
        /// </summary>
        private static Party RemoteOf(PhoneCall call, Party party)
        {
            var others = call.Parties.Where(p => p != party && !(call.Pilot != null && p.Line != null && p.State == PartyState.Ringing)).ToList();
            if (others.Count == 1)
                return others[0];
            if (others.Count == 0)
                return new Party { Number = call.ParkNumber ?? call.Pilot ?? string.Empty };
            return new Party { Number = "Conference", Name = "Conference" };
        }

        /// <summary>
        /// Drops the calls that ended and sends the console what changed for its lines and the
        /// park numbers since it was last told.
        /// </summary>
        private void Publish()
        {
            // A queued call lasts while its caller waits.
            _calls.RemoveAll(c => c.ParkNumber == null && (c.Pilot != null
                ? !c.Parties.Any(p => p.State == PartyState.Dialling)
                : c.Parties.Count < 2 || c.Parties.All(p => p.Line == null)));
            if (_send == null)
                return;

            var views = _calls.OrderBy(c => c.Id)
                .SelectMany(c => c.Parties.Where(p => p.Line != null).Select(p => new View(p.Line, c.Id, p.State, RemoteOf(c, p))))
                .ToList();
            foreach (var gone in _announcedCalls.Values.Where(a => !views.Any(v => v.Key == a.Key)).ToList())
            {
                _announcedCalls.Remove(gone.Key);
                Send("CALLREMOVED", gone.Line.Mac, gone.Line.Number, gone.Line.Partition, Id(gone.CallId));
            }
            foreach (var view in views)
            {
                View told;
                if (!_announcedCalls.TryGetValue(view.Key, out told))
                {
                    Send("CALLADDED", view.Line.Mac, view.Line.Number, view.Line.Partition, Id(view.CallId), view.State, view.RemoteNumber);
                    if (view.State == "RINGING")
                        Send("LINERINGING", view.Line.Mac, view.Line.Number, view.Line.Partition, Id(view.CallId), view.RemoteNumber, view.RemoteName);
                }
                else if (told.State != view.State || told.RemoteNumber != view.RemoteNumber)
                {
                    Send("CALLCHANGED", view.Line.Mac, view.Line.Number, view.Line.Partition, Id(view.CallId), view.State, view.RemoteNumber);
                }
                _announcedCalls[view.Key] = view;
            }

            foreach (var consult in _calls.Where(c => c.ConsultFor != 0 && !c.IsConsultAnswered))
            {
                if (consult.Parties.Any(p => p.Line == consult.ConsultLine && p.State == PartyState.Connected))
                {
                    consult.IsConsultAnswered = true;
                    var line = consult.ConsultLine;
                    Send("CONSULTCONNECTED", line.Mac, line.Number, line.Partition, Id(consult.ConsultFor), Id(consult.Id));
                }
            }

            var parked = _calls.Where(c => c.ParkNumber != null).ToList();
            foreach (var gone in _announcedParks.Where(k => !parked.Any(c => ParkKey(c) == k)).ToList())
            {
                _announcedParks.Remove(gone);
                var key = gone.Split('\t');
                Send("PARKEDREMOVED", key[0], ParkPartition, key[1]);
            }
            foreach (var call in parked.Where(c => !_announcedParks.Contains(ParkKey(c))))
            {
                _announcedParks.Add(ParkKey(call));
                var by = call.ParkedBy;
                Send("PARKEDADDED", call.ParkNumber, ParkPartition, Id(call.Id), RemoteOf(call, null).Number, by.Mac, by.Number, by.Partition);
            }

            PublishWatched();
        }

        private static string ParkKey(PhoneCall call)
        {
            return call.ParkNumber + "\t" + Id(call.Id);
        }

        private static string Id(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        private void Send(params string[] fields)
        {
            _console("<- " + string.Join(" ", fields));
            _send?.Invoke(fields);
        }

        private class LineAddress
        {
            public string Mac;
            public string Number;
            public string Partition;
        }

        private enum PartyState
        {
            Ringing,
            Dialling,
            Connected,
            Held
        }

        private class Party
        {
            /// <summary>The monitored line; null for an outside party.</summary>
            public LineAddress Line;
            public string Number;
            public string Name = string.Empty;
            public PartyState State;
        }

        private class PhoneCall
        {
            public int Id;
            public readonly List<Party> Parties = new List<Party>();
            /// <summary>For a consult call: the call it was started from (0 for none) and by which line.</summary>
            public int ConsultFor;
            public LineAddress ConsultLine;
            public bool IsConsultAnswered;
            /// <summary>Set while the call waits on a park number.</summary>
            public string ParkNumber;
            public LineAddress ParkedBy;
            /// <summary>Set while the call waits in the queue of a hunt pilot, since QueuedAt (UTC).</summary>
            public string Pilot;
            public DateTime QueuedAt;
        }

        /// <summary>
        /// What a line sees of a call, as it is sent to the console.
        /// </summary>
        private class View
        {
            public View(LineAddress line, int callId, PartyState state, Party remote)
            {
                Line = line;
                CallId = callId;
                State = state.ToString().ToUpperInvariant();
                RemoteNumber = remote.Number;
                RemoteName = remote.Name;
                Key = line.Number + "\t" + line.Partition + "\t" + Id(callId);
            }

            public readonly LineAddress Line;
            public readonly int CallId;
            public readonly string State;
            public readonly string RemoteNumber;
            public readonly string RemoteName;
            public readonly string Key;
        }

        private class CommandException : Exception
        {
            public CommandException(string message)
                : base(message)
            {
            }
        }
    }
}
