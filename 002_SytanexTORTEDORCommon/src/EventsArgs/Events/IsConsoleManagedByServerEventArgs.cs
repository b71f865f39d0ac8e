using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The server page's choice whether the management server manages the console.
    /// </summary>
    public class IsConsoleManagedByServerEventArgs : EventArgs
    {
        public IsConsoleManagedByServerEventArgs(bool isManaged)
        {
            IsManaged = isManaged;
        }

        public bool IsManaged { get; }
    }
}
