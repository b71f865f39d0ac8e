using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The JTAPI helper started.
    /// </summary>
    public class JavaStartEventArgs : EventArgs
    {
    }
}
