using System;
using System.Windows;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Asks for the shortcut keys dialog, owned by window (the main window when null).
    /// </summary>
    public class ShorcutKeysEventArgs : EventArgs
    {
        public Window window { get; set; }
    }
}
