using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Asks the window for the file a tab's speed dials are written to.
    /// </summary>
    public class SpeedDialExportEventArg : EventArgs
    {
        public string FileName { get; set; }

        /// <summary>
        /// Set when a file was chosen.
        /// </summary>
        public bool DialogResult { get; set; }
    }
}
