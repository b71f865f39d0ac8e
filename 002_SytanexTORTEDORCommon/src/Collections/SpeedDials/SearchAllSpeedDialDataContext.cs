using System;
using System.Collections.Generic;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// The search tab: the speed dials of every tab that the window found for the search name and
    /// number. Its entries are those of their own tabs, which take over their edits and deletes.
    /// </summary>
    public class SearchAllSpeedDialDataContext : BaseSpeedDialDataContext
    {
        /// <summary>
        /// Asks the window for the speed dials of every tab that match; it answers with
        /// SetSearchList.
        /// </summary>
        public static event EventHandler<SearchAllEventArg> SearchEventHandler;

        /// <summary>
        /// Asks the tab of a speed dial to delete it.
        /// </summary>
        public static event EventHandler<DeleteSpeedDialEventArg> DeleteSpeedDialEventHandler;

        /// <summary>
        /// The window answers it with a dial pad: the one on which a consult or conference of the
        /// search tab is completed.
        /// </summary>
        public static event EventHandler<DialPadEventArg> DialPadWindow;

        protected override EventHandler<DialPadEventArg> DialPad => DialPadWindow;

        public void SetSearchList(List<SpeedDial> speedDials)
        {
            SpeedDials.Clear();
            foreach (SpeedDial speedDial in speedDials)
            {
                SpeedDials.Add(speedDial as SpeedDialVM ?? new SpeedDialVM(speedDial));
            }
        }

        /// <summary>
        /// Searches for the name and number (a search begun in another tab).
        /// </summary>
        public void SetSearchFields(string name, string number)
        {
            SearchName = name;
            SearchNumber = number;
            SearchAll();
        }

        public override void SearchAll()
        {
            SearchEventHandler?.Invoke(this, new SearchAllEventArg { SearchName = SearchName, SearchNumber = SearchNumber });
        }

        protected override void DeleteEntry(SpeedDial speedDial)
        {
            DeleteSpeedDialEventHandler?.Invoke(this, new DeleteSpeedDialEventArg(speedDial.Title, speedDial));
            SpeedDials.Remove(speedDial as SpeedDialVM);
        }

        protected override void Clear()
        {
            base.Clear();
            SpeedDials.Clear();
        }
    }
}
