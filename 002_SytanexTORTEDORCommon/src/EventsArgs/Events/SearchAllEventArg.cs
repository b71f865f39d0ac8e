using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A search of the speed dials of every tab; an empty or null term matches every entry.
    /// </summary>
    public class SearchAllEventArg : EventArgs
    {
        public string SearchName { get; set; }

        public string SearchNumber { get; set; }
    }
}
