using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A call on a monitored line was answered.
    /// </summary>
    public class StartDirectCallEventArg : EventArgs
    {
    }
}
