using System.Collections.ObjectModel;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;

namespace Sytanex.TORTEDOR.Collections.Calls
{
    /// <summary>
    /// The parked calls list: the calls waiting on park numbers, as the JTAPI helper reports them.
    /// </summary>
    public class ParkedCallDataContext : ReadOnlyObservableCollection<ParkedCallVM>
    {
        public ParkedCallDataContext()
            : base(EventManager.ParkedCalls)
        {
        }
    }
}
