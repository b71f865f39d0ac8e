using System.Collections.ObjectModel;
using System.Linq;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.ViewModels.Entities.Lines;

namespace Sytanex.TORTEDOR.Collections.Lines
{
    /// <summary>
    /// The lines list: the monitored lines of the profile.
    /// </summary>
    public class RegularLineDataContext : ReadOnlyObservableCollection<RegularLineVM>
    {
        public RegularLineDataContext()
            : base(EventManager.GetRegularLineCollection())
        {
        }

        /// <summary>
        /// The line selected in the list; null when none is.
        /// </summary>
        public RegularLineVM SelectedItem
        {
            get { return this.FirstOrDefault(l => l.IsSelected); }
        }
    }
}
