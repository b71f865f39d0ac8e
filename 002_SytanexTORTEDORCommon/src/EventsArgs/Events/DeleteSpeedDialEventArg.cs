using System;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A speed dial deleted outside its tab (in the search tab), for the tab Title.
    /// </summary>
    public class DeleteSpeedDialEventArg : EventArgs
    {
        public DeleteSpeedDialEventArg(string title, SpeedDial speedDial)
        {
            Title = title;
            SpeedDial = speedDial;
        }

        public string Title { get; }

        public SpeedDial SpeedDial { get; }
    }
}
