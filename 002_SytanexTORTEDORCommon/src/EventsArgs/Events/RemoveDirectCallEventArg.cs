using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A call left a monitored line.
    /// </summary>
    public class RemoveDirectCallEventArg : EventArgs
    {
    }
}
