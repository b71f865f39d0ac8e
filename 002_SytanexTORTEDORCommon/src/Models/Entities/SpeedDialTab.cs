using System.Collections.ObjectModel;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A speed-dial tab as the speed-dial file keeps it.
    /// </summary>
    public class SpeedDialTab
    {
        public string Title { get; set; }

        /// <summary>
        /// The tab's id on the management server; null for a tab of this console only.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The operator who owns the tab on a server-managed console.
        /// </summary>
        public string Owner { get; set; }

        public ObservableCollection<SpeedDial> SpeedDials { get; set; } = new ObservableCollection<SpeedDial>();
    }
}
