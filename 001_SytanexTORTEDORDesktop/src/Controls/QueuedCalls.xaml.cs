/*
 * Builds the queued-calls list with three columns (Time, Caller, Status) and binds it to the call
 * queue service's queued calls. Columns are placed in the order of display indexes from
 * LayoutService, and when the user drags a column, its new position is sent back to LayoutService
 * under the column's id.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Properties;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Services.Operator.CallQueueStatus;

namespace Sytanex.TORTEDOR.Desktop.Controls
    {
        /// <summary>
        /// Interaction logic for QueuedCalls.xaml
        /// </summary>
        public partial class QueuedCalls : BaseControl
        {
            public QueuedCalls()
            {
                InitializeComponent();
                // Must follow InitializeComponent, because SetGridView copies bindings and widths
                // from the XAML columns.
                SetGridView();
                listView.ItemsSource = CallQueueStatusService.Current.QueuedCalls;
                }

            private void SetGridView()
            {
                var list = new List<CustomGridViewColumn>();

                var time = "Time";
                list.Add(new CustomGridViewColumn
                    {
                        DisplayMemberBinding = this.timeCol.DisplayMemberBinding,
                        Header = time,
                        DisplayIndex = LayoutService.Instance.GetQueueGridViewColumnDisplayIndex(time, time, 0),
                        ColumnId = time,
                        Width = this.timeCol.Width
                    });

                var caller = "Caller";
                list.Add(new CustomGridViewColumn
                    {
                        DisplayMemberBinding = this.agentCol.DisplayMemberBinding,
                        Header = caller,
                        DisplayIndex = LayoutService.Instance.GetQueueGridViewColumnDisplayIndex(caller, caller, 1),
                        ColumnId = caller,
                        Width = this.agentCol.Width
                    });

                var status = "Status";
                list.Add(new CustomGridViewColumn
                    {
                        DisplayMemberBinding = this.activityCol.DisplayMemberBinding,
                        Header = status,
                        DisplayIndex = LayoutService.Instance.GetQueueGridViewColumnDisplayIndex(status, status, 2),
                        ColumnId = status,
                        Width = this.activityCol.Width
                    });

                // Clearing first keeps the XAML columns from showing twice next to the copies.
                gridView.Columns.Clear();
                // Example: stored indexes Time=2, Caller=0, Status=1 give the order Caller,
                // Status, Time.
                foreach(var column in list.OrderBy(column => column.DisplayIndex))
                {
                    gridView.Columns.Add(column);
                }
                // Subscribing only after the clear and adds keeps this setup from being saved as
                // user moves.
                gridView.Columns.CollectionChanged += QueuePanelColumnOrderChanged;
                listView.View = gridView;
                }

            private void QueuePanelColumnOrderChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only drags count; for a Move, NewItems holds the moved column and
                // NewStartingIndex its new position.
                if(e.Action == NotifyCollectionChangedAction.Move)
                {
                    var item = e.NewItems.Cast<CustomGridViewColumn>().FirstOrDefault();
                    LayoutService.Instance.UpdateQueueGridViewColumnsInfo(item.ColumnId, e.NewStartingIndex);
                }
            }
        }
}
