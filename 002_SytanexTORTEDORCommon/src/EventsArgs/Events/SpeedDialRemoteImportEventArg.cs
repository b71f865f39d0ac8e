using System;
using System.Collections.Generic;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Asks the window for the speed dials of a phone book at an address the operator gives (a URL
    /// or a file), for the tab Title.
    /// </summary>
    public class SpeedDialRemoteImportEventArg : EventArgs
    {
        public SpeedDialRemoteImportEventArg(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string Url { get; set; }

        public List<SpeedDial> SpeedDials { get; set; }

        /// <summary>
        /// Set when SpeedDials were read.
        /// </summary>
        public bool DialogResult { get; set; }
    }
}
