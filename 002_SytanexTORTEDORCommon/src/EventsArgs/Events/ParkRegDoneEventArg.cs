using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The helper registered for the park numbers.
    /// </summary>
    public class ParkRegDoneEventArg : EventArgs
    {
    }
}
