/*
 * Sets up grouping and sorting for the call, combined and agent log grids of the main window. The
 * call log is grouped by ActualExtension only when the extension combo text names one of the
 * monitored points of the current call line's owner; the other two grids are only refreshed. At
 * first load, a grouping menu item attaches an IsChecked listener. After that, checking it adds a
 * PropertyGroupDescription keyed by its Tag, and unchecking it clears its container's groupings.
 * Sorting in all three grids goes to one shared handler unless the event is already handled.
 */
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Collections.Desktop;
using EventsArgs;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Models.BaseEntities;
using C1.WPF.Docking;

namespace Sytanex.TORTEDOR.Desktop
{
    public partial class AppWindow : Window, INotifyPropertyChanged

    {
        /// <summary>
        /// Each member is a distinct power of two, so several toolbar states can be joined into one
        /// value with bitwise OR and tested with AND; for example, HOLD | TRANSFER is 18.
        /// </summary>
        public enum ToolBarStates
        {
            HANGUP = 1,
            HOLD = 2,
            RESUME = 4,
            CONFERENCE = 8,
            TRANSFER = 16,
            CONSULT = 32,
            JOIN = 64,
            ANSWER = 128,
            PARK = 256,
            REVERT = 512,
            TRANSVMAIL = 1024,
            VMAIL = 2048,
            DIALPAD = 4096,
            DIRECTTRANSFER = 8192
        }





        /// <summary>
        /// The monitored point list is built only when every link, from the active tab's
        /// CallDataContext down to the current line's owner, is non-null. Otherwise lpcc stays
        /// null, and the ?? false below counts that as no match.
        /// </summary>
        private void ConfigureCallLogListGrouping()
        {
            CallDataContext cdc = null;
            IList<Line> lpcc = null;
            if (_activeTabItem != null
                    && (cdc = _activeTabItem.DataContext as CallDataContext) != null
                    && cdc.Calls != null && cdc.Calls.Current != null
                    && cdc.Calls.Current.Line != null && cdc.Calls.Current.Line.Owner != null)
            {
                lpcc = cdc.Calls.Current.Line.Owner.MonitoredPoints.ToList();
            }

            string extension = LogsExtensionComboBox.Text;

            // Compares the combo text, ignoring case, with each point's Number and PartitionName
            // joined by the character with code 4; for Number 201 and PartitionName p, the key is
            // 201, then char 4, then p. With no match, existing groupings are cleared, or the view
            // is only refreshed when there are none.
            if (lpcc?.Any(x => string.Equals(x.Number + ((char)4) + x.PartitionName, extension, StringComparison.InvariantCultureIgnoreCase)) ?? false)
            {
                (clv.Items as IGroupable)?.GroupedDescriptions.Add(new PropertyGroupDescription("ActualExtension"));
            }
            else if ((clv.Items as IGroupable)?.GroupedDescriptions.Count > 0)
                (clv.Items as IGroupable)?.GroupedDescriptions.Clear();
            else
                (clv.Items as IGroupable)?.Refresh();
        }
        private void ConfigureCombinedListGrouping()
        {
                (cmlv.Items as IGroupable).Refresh();
        }
        private void ConfigureAgentLogListGrouping()
        {
                (agllv.Items as IGroupable).Refresh();
        }


        /// <summary>
        /// All three grid sorting handlers pass the event to the shared
        /// CallLogListControl.HandleSorting, and skip it when another handler has already marked
        /// the event handled.
        /// </summary>
        private void clv_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if(!e.Handled)
                CallLogListControl.HandleSorting(sender, e);
        }
        private void cmlv_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (!e.Handled)
                CallLogListControl.HandleSorting(sender, e);
        }

        private void agllv_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (!e.Handled)
                CallLogListControl.HandleSorting(sender, e);
        }


        /// <summary>
        /// Unchecking the menu item that the context menu was placed on fires that item's IsChecked
        /// listener, which clears its container's groupings.
        /// </summary>
        private void MenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe;
            if ((fe = sender as FrameworkElement) != null && fe.Parent is ContextMenu
                && (fe.Parent as ContextMenu).PlacementTarget != null && (fe.Parent as ContextMenu).PlacementTarget is MenuItem)
                ((fe.Parent as ContextMenu).PlacementTarget as MenuItem).IsChecked = false;
        }

        private void GroupMenuItem_OnLoaded(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                // A menu item is loaded each time its menu opens: the handler is added and the
                // initial state applied once, at the first load.
                menuItem.Loaded -= GroupMenuItem_OnLoaded;
                // Runs the grouping logic again each time IsChecked changes, passing the original
                // sender.
                DependencyPropertyDescriptor.FromProperty(MenuItem.IsCheckedProperty, typeof(MenuItem)).AddValueChanged(menuItem, (a, es) => GroupingMenuItem_OnLoaded(sender, e));
                // Applies the current checked state at once, before any change happens.
                GroupingMenuItem_OnLoaded(menuItem, null);
            }
        }

        private void GroupingMenuItem_OnLoaded(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // An unchecked item removes every grouping of its data context, not only the one
                // it added.
                if (menuItem.IsChecked)
                {
                    // Returns without grouping when the item's data context is not a
                    // CallLogListContainer.
                    var currentCollection = menuItem.DataContext as CallLogListContainer;

                    if (currentCollection == null) return;

                    var groupingInfo = new PropertyGroupDescription(menuItem.Tag.ToString());
                    var box = GetDataGrid();

                    // A "sendtype" grouping goes in at index 1, so it nests under the first
                    // existing grouping; any other tag becomes the outermost level. Without a
                    // grouping yet, a "sendtype" grouping is the first one.
                    currentCollection.GroupedDescriptions.Insert(menuItem.Tag.Equals("sendtype") ? Math.Min(1, currentCollection.GroupedDescriptions.Count) : 0, groupingInfo);
                    // Text columns bound to the grouped property get it as both group field and
                    // sort member, so they group and sort by the same path.
                    foreach (var i in box.Columns.OfType<DataGridTextColumn>().Where(x =>
                            (x.Binding as System.Windows.Data.Binding)?.Path.Path == menuItem.Tag.ToString()))
                        i.GroupFieldName = i.SortMemberPath = menuItem.Tag.ToString();
                    // When ItemsSource is itself a MenuItem, each of its child items is checked as
                    // well.
                    MenuItem submenu = menuItem.ItemsSource as MenuItem;
                    if (submenu != null)
                    {
                        foreach (var i in submenu.Items)
                            (i as MenuItem).IsChecked = true;
                    }
                }
                else
                {
                    (menuItem.DataContext as IGroupable)?.GroupedDescriptions.Clear();
                }
            }
        }


    }
}
