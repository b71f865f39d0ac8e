/*
 * Event data with a status text and a nullable IsControlsEnabled flag.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class StatusBarStatusEventArg : EventArgs
    {
        public string Status { get; set; }

        public bool? IsControlsEnabled { get; set; }
    }
}
