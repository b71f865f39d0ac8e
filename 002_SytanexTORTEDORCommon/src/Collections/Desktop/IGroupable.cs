using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Sytanex.TORTEDOR.Collections.Desktop
{
    /// <summary>
    /// A list whose rows the operator groups: the groupings, outermost first.
    /// </summary>
    public interface IGroupable
    {
        ObservableCollection<GroupDescription> GroupedDescriptions { get; }

        /// <summary>
        /// Groups and sorts the rows again.
        /// </summary>
        void Refresh();
    }
}
