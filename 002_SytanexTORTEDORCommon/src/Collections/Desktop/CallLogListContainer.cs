using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities.Calls;

namespace Sytanex.TORTEDOR.Collections.Desktop
{
    /// <summary>
    /// The call log: the calls that left the monitored lines, newest first, grouped as the operator
    /// chooses. Each container has a view of its own, so lists of different containers group apart.
    /// </summary>
    public class CallLogListContainer : ReadOnlyObservableCollection<CallHistory>, IGroupable
    {
        public CallLogListContainer()
            : base(EventManager.CallHistories)
        {
        }

        public ObservableCollection<GroupDescription> GroupedDescriptions
        {
            get { return View.GroupDescriptions; }
        }

        /// <summary>
        /// The call the list points at; null when none is.
        /// </summary>
        public CallHistory Current
        {
            get { return View.CurrentItem as CallHistory; }
        }

        private ICollectionView View
        {
            get { return CollectionViewSource.GetDefaultView(this); }
        }

        public void Refresh()
        {
            View.Refresh();
        }
    }
}
