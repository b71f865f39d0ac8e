using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The directory source of the profile changed.
    /// </summary>
    public class DirectorySourceChangedEventArg : EventArgs
    {
    }
}
