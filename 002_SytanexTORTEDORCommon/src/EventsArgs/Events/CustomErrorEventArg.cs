using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A message for the main window to show in a message box.
    /// </summary>
    public class CustomErrorEventArg : EventArgs
    {
        public string Message { get; set; }

        public string Caption { get; set; }
    }
}
