/*
 * Event data with a MAC and a Name, both plain strings.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class ShowSendTextWindowEventArg : EventArgs
    {
        public string MAC { get; set; }

        public string Name { get; set; }
    }
}
