using System;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Models.Entities.Calls
{
    /// <summary>
    /// A call that left a monitored line, as the call history shows it.
    /// </summary>
    public class CallHistory
    {
        /// <summary>
        /// The other party's number, which a redial calls.
        /// </summary>
        public string Number { get; set; }

        public Line Line { get; set; }

        /// <summary>
        /// The call's state when it left the line (Ringing: never answered).
        /// </summary>
        public CallStates State { get; set; }

        /// <summary>
        /// When the call left the line.
        /// </summary>
        public DateTime SortingDate { get; set; }
    }
}
