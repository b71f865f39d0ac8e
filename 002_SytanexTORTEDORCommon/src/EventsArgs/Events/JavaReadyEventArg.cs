using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The link to the JTAPI helper became ready, or (IsReady false) is down.
    /// </summary>
    public class JavaReadyEventArg : EventArgs
    {
        public bool IsReady { get; set; }
    }
}
