using System;
using System.Collections.Generic;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using AddSpeedDialEventArg = EventsArgs.Events.AddSpeedDialEventArg;
using EditSpeedDialEventArgs = EventsArgs.Events.EditSpeedDialEventArgs;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// The data context of a speed-dial tab (a tab of speed dials, or the search tab).
    /// </summary>
    public interface ISpeedDials
    {
        /// <summary>
        /// Asks the window for a new speed dial.
        /// </summary>
        event EventHandler<AddSpeedDialEventArg> AddSpeedDialEventHandler;

        /// <summary>
        /// Asks the window to edit a speed dial.
        /// </summary>
        event EventHandler<EditSpeedDialEventArgs> EditSpeedDialEventHandler;

        /// <summary>
        /// The speed dials changed and are to be saved.
        /// </summary>
        event EventHandler SaveSpeedDialsEventHandler;

        /// <summary>
        /// A speed dial was dialled; its number is for the dial box.
        /// </summary>
        event EventHandler<UpdateDialBoxEventArg> UpdateDialBoxEventHandler;

        SpeedDial SelectedSpeedDial { get; }

        /// <summary>
        /// The speed dial being edited in the list; null when none is.
        /// </summary>
        SpeedDial EditedSpeedDial { get; }

        /// <summary>
        /// The tab is removed: its numbers are no longer monitored for it.
        /// </summary>
        void StopMonitoring();

        List<SpeedDial> GetStoredSpeedDials();

        void ClearAll();

        /// <summary>
        /// Puts the speed dial in the tab, in place of replaced when that is given, else at the end.
        /// </summary>
        void SetSpeedDial(SpeedDial speedDial, SpeedDial replaced, bool save);

        /// <summary>
        /// Searches every tab for the tab's search name and number.
        /// </summary>
        void SearchAll();

        /// <summary>
        /// Takes over the edit of one of the tab's speed dials made elsewhere, and saves.
        /// </summary>
        void UpdateSpeedDial(SpeedDial speedDial);

        void DeleteSpeedDial(SpeedDial speedDial);

        void SaveSpeedDials();

        void SelectAll();
    }
}
