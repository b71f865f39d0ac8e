using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class CustomDataChangedEventArg : EventArgs
    {
        /// <summary>The options page that reports, e.g. "Directory".</summary>
        public string Name { get; set; }

        public bool IsChanged { get; set; }
    }
}
