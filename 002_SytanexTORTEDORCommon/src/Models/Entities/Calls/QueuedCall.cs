using System;

namespace Sytanex.TORTEDOR.Models.Entities.Calls
{
    /// <summary>
    /// A call waiting in the queue of a hunt pilot, as the queued calls panel shows it.
    /// </summary>
    public class QueuedCall
    {
        /// <summary>
        /// When the call entered the queue.
        /// </summary>
        public DateTime Time { get; set; }

        public string Caller { get; set; }

        /// <summary>
        /// The hunt pilot whose queue the call waits in.
        /// </summary>
        public string Status { get; set; }
    }
}
