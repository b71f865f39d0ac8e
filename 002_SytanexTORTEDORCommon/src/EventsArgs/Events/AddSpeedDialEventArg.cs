using System;
using Sytanex.TORTEDOR.Models.Entities;

// The callers name these arguments in the root namespace EventsArgs.Events.
namespace EventsArgs.Events
{
    /// <summary>
    /// Asks the window for a new speed dial.
    /// </summary>
    public class AddSpeedDialEventArg : EventArgs
    {
        public SpeedDial SpeedDial { get; set; }

        /// <summary>
        /// Set when the operator confirmed SpeedDial.
        /// </summary>
        public bool IsConfirmed { get; set; }
    }
}
