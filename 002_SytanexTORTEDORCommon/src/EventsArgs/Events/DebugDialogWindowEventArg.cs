/*
 * Event data carrying one InDebugMode flag, settable by either side.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class DebugDialogWindowEventArg : EventArgs
    {
        public bool InDebugMode { get; set; }
    }
}
