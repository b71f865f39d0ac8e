// Stand-in for the call manager's hunt pilots (the huntPilot elements of AxlData.xml): a call to a
// pilot's number is offered to its member lines that are monitored, all ringing, and waits in the
// pilot's queue until one of them answers (or its caller hangs up).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PhoneSystem
{
    public partial class CallManager
    {
        /// <summary>
        /// The calls waiting in the queue of the pilot, oldest first, as the real-time server
        /// answers them (see RealTimeServer.cs); null when there is no such pilot.
        /// </summary>
        public XElement Queue(string pilot)
        {
            lock (_lock)
            {
                if (PilotOf(pilot) == null)
                    return null;
                return new XElement("queue", new XAttribute("pilot", pilot), _calls.Where(c => c.Pilot == pilot).OrderBy(c => c.QueuedAt).Select(c => new XElement("call",
                    new XAttribute("id", Id(c.Id)),
                    new XAttribute("caller", c.Parties.First(p => p.State == PartyState.Dialling).Number),
                    new XAttribute("since", c.QueuedAt.ToString("o", CultureInfo.InvariantCulture)))));
            }
        }

        private XElement PilotOf(string number)
        {
            return _data.Elements("huntPilot").FirstOrDefault(p => (string)p.Attribute("pattern") == number);
        }

        private void Offer(PhoneCall call, XElement pilot)
        {
            call.Pilot = (string)pilot.Attribute("pattern");
            call.QueuedAt = DateTime.UtcNow;
            foreach (var line in _lines.Where(l => pilot.Elements("line").Any(m => (string)m.Attribute("pattern") == l.Number && (string)m.Attribute("partition") == l.Partition)))
                call.Parties.Add(new Party { Line = line, Number = line.Number, State = PartyState.Ringing });
        }
    }
}
