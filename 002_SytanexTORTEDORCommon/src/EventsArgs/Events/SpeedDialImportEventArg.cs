using System;
using System.Collections.Generic;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Asks the window for the speed dials of a CSV file, for the tab Title.
    /// </summary>
    public class SpeedDialImportEventArg : EventArgs
    {
        public SpeedDialImportEventArg(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public List<SpeedDial> SpeedDials { get; set; }

        /// <summary>
        /// Set when SpeedDials were read.
        /// </summary>
        public bool DialogResult { get; set; }
    }
}
