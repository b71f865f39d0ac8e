/*
 * Event data carrying one IsChanged flag, settable by either side.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class ConfigurationChangedEventArg : EventArgs
    {
        public bool IsChanged { get; set; }
    }
}
