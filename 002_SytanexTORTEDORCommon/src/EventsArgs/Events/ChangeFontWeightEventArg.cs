/*
 * Event data saying whether text should be bold or not.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class ChangeFontWeightEventArg : EventArgs
    {
        public bool IsBold { get; set; }
    }
}
