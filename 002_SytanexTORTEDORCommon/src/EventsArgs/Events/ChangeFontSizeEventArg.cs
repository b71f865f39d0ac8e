/*
 * Event data holding a font size to change to, as a double.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class ChangeFontSizeEventArg : EventArgs
    {
        public double FontSize { get; set; }
    }
}
