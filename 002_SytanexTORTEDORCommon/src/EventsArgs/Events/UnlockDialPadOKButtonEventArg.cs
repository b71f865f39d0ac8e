using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The consulted party answered the call OutboundCallID, so a consult can be completed.
    /// </summary>
    public class UnlockDialPadOKButtonEventArg : EventArgs
    {
        public string OutboundCallID { get; set; }
    }
}
