using System;
using Sytanex.TORTEDOR.Models.Entities;

// The callers name these arguments in the root namespace EventsArgs.Events.
namespace EventsArgs.Events
{
    /// <summary>
    /// Asks the window to edit SpeedDial; the edited speed dial comes back in SpeedDial.
    /// </summary>
    public class EditSpeedDialEventArgs : EventArgs
    {
        public SpeedDial SpeedDial { get; set; }

        /// <summary>
        /// Set when the operator confirmed the edit.
        /// </summary>
        public bool IsConfirmed { get; set; }
    }
}
