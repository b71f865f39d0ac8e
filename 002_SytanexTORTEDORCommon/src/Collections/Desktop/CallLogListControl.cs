using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Sytanex.TORTEDOR.Collections.Desktop
{
    /// <summary>
    /// A grid of the call log, whose rows (its ItemsSource) the operator groups. Items names the
    /// rows to group, so XAML content goes to Columns.
    /// </summary>
    [ContentProperty("Columns")]
    public class CallLogListControl : DataGrid
    {
        /// <summary>
        /// The rows as a list to group; null when the ItemsSource cannot be grouped.
        /// </summary>
        public new IGroupable Items
        {
            get { return ItemsSource as IGroupable; }
        }

        /// <summary>
        /// Sorts the rows of the grid by the column, in the other direction than before, within
        /// their groups: the grouped properties stay the first keys.
        /// </summary>
        public static void HandleSorting(object sender, DataGridSortingEventArgs e)
        {
            var view = ((DataGrid)sender).Items;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Clear();
                foreach (var group in view.GroupDescriptions.OfType<PropertyGroupDescription>())
                {
                    view.SortDescriptions.Add(new SortDescription(group.PropertyName, ListSortDirection.Ascending));
                }
                view.SortDescriptions.Add(new SortDescription(e.Column.SortMemberPath, direction));
            }
            e.Column.SortDirection = direction;
            e.Handled = true;
        }
    }
}
