using System;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A call rings on a monitored line.
    /// </summary>
    public class LineRingingEventArg : EventArgs
    {
        /// <summary>The device of the ringing line.</summary>
        public string MAC { get; set; }

        /// <summary>The ringing line's number.</summary>
        public string MonitoredNumber { get; set; }

        /// <summary>The ringing line's partition.</summary>
        public Partition Partition { get; set; }

        public string CallId { get; set; }

        public int CallIDIntValue { get; set; }

        public string RemoteNumber { get; set; }

        /// <summary>The caller's name, when known.</summary>
        public string RemoteInfo { get; set; }
    }
}
