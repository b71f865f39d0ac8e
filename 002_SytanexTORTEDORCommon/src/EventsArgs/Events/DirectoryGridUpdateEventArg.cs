using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The saved columns of a grid changed; the grid builds its columns again.
    /// </summary>
    public class DirectoryGridUpdateEventArg : EventArgs
    {
    }
}
