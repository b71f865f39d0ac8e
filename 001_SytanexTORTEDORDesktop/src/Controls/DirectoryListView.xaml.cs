/*
 * Shows directory entries in a list view whose columns are rebuilt from stored layout and field
 * mappings, and turns drags and clicks on those rows into call actions. A call dragged in from
 * elsewhere carries a DirectCallVM: entering a row underlines the number cell and fills the dial
 * box, and dropping it resolves a destination number and transfers the call there. A row can also
 * be dragged out as a DirectoryEntity. Clicks record the entity and number under the mouse in the
 * shared DestNumber and DirectoryEntityDataContext for use by context menu commands. Header clicks
 * sort the view, and column moves and visibility are saved through LayoutService.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using Sytanex.TORTEDOR.Collections.Directory;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.Directory;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.Logging;
using Sytanex.TORTEDOR.EventManagers.Classes;
using System.Reflection;
using System.IO;

using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.FieldMappings;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    public partial class DirectoryListView : BaseControl
    {
        /// <summary>
        /// Created once in the constructor and also set as DataContext, so code behind and bindings
        /// share one instance.
        /// </summary>
        private readonly DirectoryEntityDataContext mDataContext;
        private GridViewColumnHeader _lastHeaderClicked = null;
        /// <summary>
        /// Drop arguments kept so DirectCall can read the dragged call's data after
        /// DirectoryListDragDrop has resolved the number.
        /// </summary>
        private DragEventArgs _dge = null;
        /// <summary>
        /// Set while DoDragDrop runs, so mouse moves during that drag cannot start a second one.
        /// </summary>
        private bool _isBeingDragged = false;
        private string _destNumber = null;
        /// <summary>
        /// Press position relative to the root element, used by directoryList_MouseMove to measure
        /// drag distance.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Entity under the mouse at the last button press; SetLastMouseLocations hands it to the
        /// data context.
        /// </summary>
        private Sytanex.TORTEDOR.Models.Entities.Directories.DirectoryEntity _last = null;

        public string DestNumber
        {
            get { return _destNumber; }
            // The setter writes the same value into the data context, so both always agree.
            set
            {
                _destNumber = value;
                mDataContext.DestNumber = value;
            }
        }

        /// <summary>
        /// Only matters after a header has been clicked once; a different column always starts
        /// Descending.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Descending;

        public DirectoryListView()
        {
            InitializeComponent();
            // Another part of the program can raise this event to have the columns rebuilt.
            EventManager.DirectoryGridUpdateEvent += DirectoryGridUpdateEvent;

            // Must exist before ResetResultsView, whose background thread reads
            // SelectedDepartmentIndex from it.
            mDataContext = new DirectoryEntityDataContext();

            DataContext = mDataContext;

            ResetResultsView();
        }

        void DirectoryGridUpdateEvent(object sender, DirectoryGridUpdateEventArg directoryGridUpdateEventArg)
        {
            ResetResultsView();
        }

        /// <summary>
        /// Scans rows in order and returns the bound entity of the first one IsMouseOverTarget
        /// accepts for the given position. Taking a position delegate lets drag events and mouse
        /// events share this. Rows with no generated container are skipped, because
        /// ContainerFromIndex gives null for them.
        /// </summary>
        private DirectoryEntity GetCurrentObject(GetPositionDelegate getPosition)
        {
            for (int i = 0; i < directoryList.Items.Count; ++i)
            {
                var listViewItem = directoryList.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                if (listViewItem != null)
                {
                    if (IsMouseOverTarget(listViewItem, getPosition))
                    {
                        return directoryList.Items[i] as DirectoryEntity;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan as GetCurrentObject, but returns the row container, which the drag handlers
        /// select or test.
        /// </summary>
        private ListViewItem GetCurrentListViewItem(GetPositionDelegate getPosition)
        {
            for (int i = 0; i < directoryList.Items.Count; ++i)
            {
                var listViewItem = directoryList.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                if (listViewItem != null)
                {
                    if (IsMouseOverTarget(listViewItem, getPosition))
                    {
                        return listViewItem;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Drop handler for a call dragged onto the list. The destination starts as the row's
        /// Number. It becomes the dropped cell's own text when that cell holds the same digits as
        /// the entity's PhoneNBR. The row is then selected and the call transferred. The finally
        /// block clears DestNumber and removes the underline added on drag enter.
        /// </summary>
        private void DirectoryListDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e == null) return;

                DestNumber = null;
                // DirectCall reads the dragged call from these arguments, not from a parameter.
                _dge = e;

                var senderObject = e.OriginalSource as DependencyObject;

                if (senderObject == null)
                    return;

                // Only a drop on a text cell counts; drops on row padding or images do nothing.
                if (senderObject.DependencyObjectType.Name != "TextBlock")
                    return;

                var textBlock = senderObject as TextBlock;

                if (textBlock == null)
                    return;

                var currentDirectoryVM = GetCurrentObject(e.GetPosition);

                if (currentDirectoryVM == null)
                    return;

                // Fallback destination used when the loop below finds no matching cell.
                DestNumber = currentDirectoryVM.Number;

                // Only PhoneNBR of the default mappings is checked, so drops on other number
                // columns keep the row's Number.
                var columns = FieldMappingService.GetDefaultMappingsList();
                foreach (var column in columns)
                {
                    if (column.PropertyName == "PhoneNBR")
                    {
                        var type = typeof(Sytanex.TORTEDOR.Models.Entities.Directories.DirectoryEntity);
                        PropertyInfo propertyInfo = type.GetProperty(column.PropertyName);
                        // A contact without the number gives an empty text, which matches no cell.
                        var strRes = Convert.ToString(propertyInfo.GetValue(currentDirectoryVM, null));

                        // Compares digits only. For example, a cell "(12) 345-67" and a PhoneNBR
                        // "12.345.67" both reduce to "1234567" and match, and DestNumber takes the
                        // cell text with its formatting. A cell with no digits is never matched.
                        var rText = System.Text.RegularExpressions.Regex.Replace(textBlock.Text, "[^0-9]", "");
                        if (rText != "")
                        {
                            var rStrRes = System.Text.RegularExpressions.Regex.Replace(strRes, "[^0-9]", "");
                            if (rStrRes == rText)
                            {
                                DestNumber = textBlock.Text;
                                break;
                            }
                        }
                    }
                }

                ListViewItem listViewItem = GetCurrentListViewItem(e.GetPosition);

                if (listViewItem != null)
                {
                    listViewItem.IsSelected = true;
                }

                // Runs only when the drop reached this point; every early return above skips the
                // transfer.
                DirectCall(DestNumber);
            }
            catch (Exception ex)
            {
                Logger.Log("DirectoryList_DragDrop", Logger.LEVEL.ERROR, ex);
            }
            finally
            {
                // Reset on every exit, so DestNumber never outlives a drop.
                DestNumber = null;
                ListViewItem currentListViewItem = GetCurrentListViewItem(directoryList, e.GetPosition);
                if (currentListViewItem != null)
                {
                    if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                    {
                        var senderObject2 = e.OriginalSource as DependencyObject;
                        if (senderObject2 != null)
                        {
                            if (senderObject2.GetType() == typeof(TextBlock))
                            {
                                TextBlock txtBlock = (TextBlock)senderObject2;
                                txtBlock.TextDecorations = null;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transfers the dragged call to destNo. The line's MAC, number and partition and the
        /// call's ID come from the DirectCallVM in the stored drop data. The call's own Number is
        /// passed as the original destination. If the drag carries no call or the call has no line,
        /// nothing is dialled.
        /// </summary>
        private void DirectCall(string destNo)
        {
            DirectCallVM source = (DirectCallVM)_dge.Data.GetData(typeof(DirectCallVM));

            if (source == null || source.Line == null)
                return;

            string origDestNo = source.Number;
            // Dial rules are applied to the destination only, not to the original number.
            destNo = Sytanex.TORTEDOR.Services.DialRules.DialRuleService.Current.ApplyDialRules(destNo);

            CUCMCommandManager.TransferCall(source.Line.MAC, source.Line.Number, origDestNo, destNo, source.ID, source.Line.Partition);
        }

        /// <summary>
        /// Allows a Move only when the pointer is over a row and the drag carries a DirectCallVM;
        /// anything else, including a dragged directory row, shows no-drop.
        /// </summary>
        private void DirectoryListDragOver(object sender, DragEventArgs e)
        {
            ListViewItem listViewItem = GetCurrentListViewItem(directoryList, e.GetPosition);
            if (listViewItem != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Marks the event handled, so the effect chosen here is the one shown.
            e.Handled = true;
        }

        /// <summary>
        /// Gives feedback when a call drag enters a row. The row is always selected, and a text
        /// cell is also underlined and its text sent to the dial box.
        /// </summary>
        private void DirectoryListDragEnter(object sender, DragEventArgs e)
        {
            ListViewItem listViewItem = GetCurrentListViewItem(directoryList, e.GetPosition);
            if (listViewItem != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                {
                    var senderObject = e.OriginalSource as DependencyObject;
                    if (senderObject != null)
                    {
                        if (senderObject.GetType() == typeof(TextBlock))
                        {
                            TextBlock txtBlock = (TextBlock)senderObject;
                            if (!string.IsNullOrEmpty(txtBlock.Text))
                            {
                                // A cell without letters is a number: it is underlined and goes to the dial box.
                                if (!System.Text.RegularExpressions.Regex.IsMatch(txtBlock.Text, @"\p{L}"))
                                {
                                    txtBlock.TextDecorations = TextDecorations.Underline;
                                    EventManager.PopulateDialBox(txtBlock.Text);
                                }
                            }
                        }
                    }

                    listViewItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Undoes the underline from DirectoryListDragEnter when the drag leaves a cell. Selection
        /// is left unchanged.
        /// </summary>
        private void DirectoryListDragLeave(object sender, DragEventArgs e)
        {
            ListViewItem listViewItem = GetCurrentListViewItem(directoryList, e.GetPosition);
            if (listViewItem != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                {
                    var senderObject = e.OriginalSource as DependencyObject;
                    if (senderObject != null)
                    {
                        if (senderObject.GetType() == typeof(TextBlock))
                        {
                            TextBlock txtBlock = (TextBlock)senderObject;
                            txtBlock.TextDecorations = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all columns from the current layout and mappings, then restores the department
        /// selection off the UI thread.
        /// </summary>
        public void ResetResultsView()
        {
            gridView.Columns.Clear();
            BuildLeadingColumns();
            // The second argument is the thread's maximum stack size.
            Thread pageThread = new Thread(SelectDepartments, 10);
            // The thread uses STA, and the combo box update inside SelectDepartments is still
            // marshalled back through its Dispatcher.
            pageThread.SetApartmentState(ApartmentState.STA);
            pageThread.Start();
        }

        /// <summary>
        /// Added with AddHandler for every bubbling button Click under the control, so it checks
        /// that the source is a column header. Sorting is skipped for non-sortable fixed columns,
        /// the Status, Notes and Exchange columns, and the padding header past the last column.
        /// </summary>
        private void HeaderClick(object sender, RoutedEventArgs e)
        {
            if (e == null)
                return;
            // Marked handled before any filtering, so these clicks stop here even when they do not
            // sort.
            e.Handled = true;

            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;

            if (column == null)
                return;

            FixedWidthColumn fixWidthColumn = column.Column as FixedWidthColumn;
            if (fixWidthColumn != null && fixWidthColumn.IsSortable == false)
                return;

            if (column.Column != null)
            {
                // Every column this control builds is a CustomGridViewColumn, so these casts hold
                // for its own headers.
                if (!((CustomGridViewColumn)column.Column).ColumnId.Equals("Status") &&
                    !((CustomGridViewColumn)column.Column).ColumnId.Equals("Notes") &&
                    !((CustomGridViewColumn)column.Column).ColumnId.Equals("Exchange"))
                {
                    if (column.Role != GridViewColumnHeaderRole.Padding)
                    {
                        ListSortDirection direction;
                        // For example, a first click on a column sorts Descending, and a second
                        // click on it sorts Ascending. Clicking a different column starts over at
                        // Descending.
                        if (column != _lastHeaderClicked)
                            direction = ListSortDirection.Descending;
                        else
                        {
                            direction = (_lastDirection == ListSortDirection.Descending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                        }

                        // Sorts by the column's binding path, so the column needs a Binding as
                        // DisplayMemberBinding; the columns built from field mappings have one.
                        var header = (((Binding)column.Column.DisplayMemberBinding)).Path.Path;

                        Sort(header, direction);

                        if (direction == ListSortDirection.Ascending)
                        {
                            column.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            column.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header
                        if (_lastHeaderClicked != null && _lastHeaderClicked != column)
                        {
                            // Keeps only one header showing a sort arrow.
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = column;
                        _lastDirection = direction;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any earlier sort on the shared default view, so the list is sorted by one key
        /// at a time.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(directoryList.ItemsSource);
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        /// <summary>
        /// Builds Status, then Exchange (left out when the directory source is the Exchange
        /// directory), then Notes, then each visible mapped field except ContactPic. Each column
        /// gets a default display index in that build order through index++, which LayoutService
        /// may replace with a saved position. Columns are added to the grid in display index order.
        /// Hidden columns are kept at zero width and not dropped, so the layout still knows them.
        /// </summary>
        private void BuildLeadingColumns()
        {
            List<CustomGridViewColumn> columns = new List<CustomGridViewColumn>();
            int index = 0;

            string tempStringColumn = "Status";
            FixedWidthColumn pictureColumn = new FixedWidthColumn()
            {
                Header = LanguageService.Current.DirectoryListViewColumnStatus,
                FixedWidth = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn) ? 75 : 0,
                IsVisible = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn),
                CellTemplate = (DataTemplate)FindResource("StatusTemplate"),
                IsSortable = false,
                ColumnId = tempStringColumn,
                DisplayIndex = LayoutService.Instance.GetDirectoryGridViewColumnDisplayIndex(tempStringColumn, LanguageService.Current.DirectoryListViewColumnStatus, index++)
            };
            columns.Add(pictureColumn);

            if (ProfileConfigurationService.Current.Profile.DirectoryService.GetServiceType() !=
                Models.States.DirectorySourceTypes.ExchangeDirectory)
            {
                tempStringColumn = "Exchange";
                var exchangeColumn = new CustomGridViewColumn()
                                    {
                                        Header = LanguageService.Current.DirectoryListViewColumnExchange,
                                        Width = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn) ? double.NaN : 0,
                                        IsVisible = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn),
                                        CellTemplate = (DataTemplate)FindResource("CalendarPicTemplate"),
                                        ColumnId = tempStringColumn,
                                        DisplayIndex = LayoutService.Instance.GetDirectoryGridViewColumnDisplayIndex(tempStringColumn, LanguageService.Current.DirectoryListViewColumnExchange, index++)
                                    };
                columns.Add(exchangeColumn);
            }

            tempStringColumn = "Notes";
            var notesColumn = new CustomGridViewColumn {
                                                Header = LanguageService.Current.DirectoryListViewColumnNotes,
                                                Width = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn) ? double.NaN : 0,
                                                IsVisible = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(tempStringColumn),
                                                CellTemplate = (DataTemplate)directoryList.Resources["NoteColumnTemplate"],
                                                ColumnId = tempStringColumn,
                                                DisplayIndex = LayoutService.Instance.GetDirectoryGridViewColumnDisplayIndex(tempStringColumn, LanguageService.Current.DirectoryListViewColumnNotes, index++)
                                            };
            columns.Add(notesColumn);

            // Column building
            foreach (var column in FieldMappingService.GetMappingsList().Where(column => column.IsVisible).Where(
                        column => column.PropertyName != "ContactPic"))
            {
                var dataColumn = new CustomGridViewColumn()
                    {
                        Header = FieldMappingService.GetMappedColumnHeaderText(column),
                        DisplayMemberBinding = new Binding(column.PropertyName),
                        ColumnId = column.PropertyName,
                        Width = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(column.PropertyName) ? double.NaN : 0,
                        IsVisible = LayoutService.Instance.GetDirectoryGridViewColumnIsVisible(column.PropertyName),
                        DisplayIndex = LayoutService.Instance.GetDirectoryGridViewColumnDisplayIndex(column.PropertyName, FieldMappingService.GetMappedColumnHeaderText(column), index++)
                    };

                if (dataColumn.IsVisible)
                {
                    // A mapping width of 0 means "not set" and keeps auto size; any other width
                    // replaces it, and only for visible columns.
                    if (Math.Abs(column.Width - 0) > 0.0000000001)
                    {
                        dataColumn.Width = column.Width;
                    }
                }

                columns.Add(dataColumn);
            }

            foreach (CustomGridViewColumn column in columns.OrderBy(c=>c.DisplayIndex))
            {
                gridView.Columns.Add(column);
            }

            // Added on every rebuild, so each call of ResetResultsView attaches HeaderClick again.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(HeaderClick));

            // Attached on every rebuild, like the click handler above.
            this.gridView.Columns.CollectionChanged += GridViewColumns_CollectionChanged;

            directoryList.View = gridView;
        }

        /// <summary>
        /// A Move is raised when the user drags a header to a new place; the column's id and its
        /// new index are saved so the next rebuild uses them.
        /// </summary>
        private void GridViewColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                CustomGridViewColumn col = e.NewItems.Cast<CustomGridViewColumn>().FirstOrDefault();

                LayoutService.Instance.UpdateDirectoryGridViewColumnsInfo(col.ColumnId, e.NewStartingIndex);                
            }                    
        }

        /// <summary>
        /// Keys are binding paths, so only the mapped data columns appear; the leading Status,
        /// Exchange and Notes columns have no DisplayMemberBinding. Each path must be distinct,
        /// since Dictionary.Add rejects a repeated key. Widths are the rendered ActualWidth values.
        /// </summary>
        public Dictionary<string, double> GetColumnsWidth()
        {
            Dictionary<string, double> result = new Dictionary<string, double>();

            foreach (GridViewColumn column in gridView.Columns)
            {
                if (column.DisplayMemberBinding != null)
                {
                    if (column.DisplayMemberBinding is Binding)
                    {
                        result.Add((column.DisplayMemberBinding as Binding).Path.Path, column.ActualWidth);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records where a left press began and which entity it hit, for drag detection and context
        /// menu commands.
        /// </summary>
        private void DirectoryListMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
            _last = GetCurrentObject(e.GetPosition);
            SetLastMouseLocations();
        }

        /// <summary>
        /// Records the right-clicked element and entity. If the clicked cell holds one of the
        /// entity's four number fields, DestNumber takes that cell's text; otherwise it stays null.
        /// </summary>
        private void DirectoryListMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _last = GetCurrentObject(e.GetPosition);
                _startPoint = e.GetPosition(null);
                DestNumber = null;

                var senderObject = e.OriginalSource as DependencyObject;
                DirectoryEntityDataContext dataContext = DataContext as DirectoryEntityDataContext;
                if (dataContext != null)
                {
                    dataContext.SetLastClickedObject(senderObject);
                }
                else
                {
                    // Without the expected data context, the number lookup below is skipped.
                    return;
                }

                if (senderObject == null)
                    return;

                if (senderObject.DependencyObjectType.Name != "TextBlock")
                    return;

                var textBlock = senderObject as TextBlock;

                if (textBlock == null)
                    return;

                var currentDirectoryVM = GetCurrentObject(e.GetPosition);

                if (currentDirectoryVM == null)
                    return;

                foreach (var column in FieldMappingService.GetMappingsList())
                {
                    // Only the four number columns of the current mappings are compared; other
                    // mapped columns are passed over.
                    if (column.PropertyName != "PhoneNBR" && 
                        column.PropertyName != "MobileNBR" && 
                        column.PropertyName != "HomeNBR" && 
                        column.PropertyName != "OtherNBR")
                        continue;

                    bool isOtherNbr = column.PropertyName == "OtherNBR";

                    // OtherNBR is compared as raw text, the other three by digits only. For
                    // example, a cell "555-0100" equals a MobileNBR of "5550100", but as OtherNBR
                    // it would need the exact text "555-0100".
                    var phoneNbr = isOtherNbr ? textBlock.Text : System.Text.RegularExpressions.Regex.Replace(textBlock.Text, "[^0-9]", "");
                    var otherNbr = currentDirectoryVM.GetValueByPropertyName(column.PropertyName) != null ? currentDirectoryVM.GetValueByPropertyName(column.PropertyName).ToString() : string.Empty;
                    var otherNbrPlain = isOtherNbr ? otherNbr : System.Text.RegularExpressions.Regex.Replace(otherNbr, "[^0-9]", "");

                    if (otherNbrPlain != phoneNbr) continue;

                    // Two empty values also compare equal, so this check keeps a cell without
                    // digits from setting DestNumber.
                    if (!string.IsNullOrEmpty(phoneNbr))
                    {
                        DestNumber = textBlock.Text;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log("DirectoryList_MouseRightButtonDown", Logger.LEVEL.ERROR, ex);
            }
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SetLastMouseLocations();
        }

        /// <summary>
        /// Clears DestNumber and passes the last pressed entity to the data context as the selected
        /// one; nothing happens when no entity was hit.
        /// </summary>
        private void SetLastMouseLocations()
        {
            if (_last != null)
            {
                DestNumber = null;

                var dc = DataContext as DirectoryEntityDataContext;
                if (dc == null) return;

                var vm = _last;
                if (vm == null) return;
                dc.SetLastSelectedVM(vm);
            }
        }

        /// <summary>
        /// Starts dragging a directory row once the left button is held on a text cell and the
        /// pointer has moved beyond the system's minimum drag distance from _startPoint. The entity
        /// is the drag data, offered as a Copy.
        /// </summary>
        private void directoryList_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || _isBeingDragged)
                return;

            var senderObject = e.OriginalSource as DependencyObject;
            ListViewItem itemRow = GetListViewItem(senderObject);

            if (itemRow != null)
            {
                if (e.OriginalSource.GetType() == typeof(TextBlock))
                {
                    DirectoryEntity itemViewModel = GetDirectoryVM(itemRow);
                    if (itemViewModel != null)
                    {
                        Point currentPosition = e.GetPosition(null);
                        Vector diff = _startPoint - currentPosition;
                        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            _isBeingDragged = true;
                            // DoDragDrop does not return until the drop ends, so the flag is reset
                            // only after the drag is over.
                            DragDrop.DoDragDrop(directoryList, itemViewModel, DragDropEffects.Copy);

                            _isBeingDragged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row's data context as a DirectoryEntity, or null when the row, its content
        /// or that cast is missing.
        /// </summary>
        DirectoryEntity GetDirectoryVM(ListViewItem listViewItem)
        {
            if (listViewItem == null)
                return null;
            
            if (listViewItem.Content == null)
                return null;

            DirectoryEntity directoryVm = listViewItem.DataContext as DirectoryEntity;
            if (directoryVm != null)
            {
                return directoryVm;
            }

            return null;
        }

        /// <summary>
        /// Empties the filter text box.
        /// </summary>
        public void Clear()
        {
            txtFilter.Text = "";
        }

        /// <summary>
        /// At the last row Down, and at the first row Up, is marked handled and the selection stays
        /// where it is. For example, with 5 rows and row 4 selected, Down does nothing further.
        /// </summary>
        private void DirectoryList_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down:
                    if (directoryList.SelectedIndex == directoryList.Items.Count - 1)
                    {
                        e.Handled = true;
                        directoryList.SelectedIndex = directoryList.Items.Count - 1;
                    }
                    break;
                case Key.Up:
                    if (directoryList.SelectedIndex == 0)
                    {
                        e.Handled = true;
                        directoryList.SelectedIndex = 0;
                    }
                    break;
            }
        }

        private void ImgNotesMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reacts only to clicks whose source is a TextBlock bound to a DirectoryEntityVM that
            // has a note.
            TextBlock textBlock = e.OriginalSource as TextBlock;
            if (textBlock == null) return;
            var vm = textBlock.DataContext as DirectoryEntityVM;
            if (vm == null || vm.Note.Length == 0)
                return;

            // At most one standard notes window per number; a second click while it is open does
            // nothing.
            if (NotesList.IsAlreadyOpened(vm.Number, Sytanex.TORTEDOR.Models.States.NotesTypes.Standard))
                return;
            var window = new NotesList(vm.Number, Sytanex.TORTEDOR.Models.States.NotesTypes.Standard) { Owner = Application.Current.MainWindow };
            window.Show();
        }

        /// <summary>
        /// Applies the profile font size and weight to both context menus and follows later changes
        /// through the two events.
        /// </summary>
        private void BaseControlLoaded(object sender, RoutedEventArgs e)
        {
            contextMenu.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            contextMenu.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;


            // The two handlers above follow the changes for both menus.
            contextMenu_DirectoryList.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            contextMenu_DirectoryList.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;

        }

        /// <summary>
        /// Applies a new font size to both context menus together.
        /// </summary>
        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            contextMenu.FontSize = args.FontSize;
            contextMenu_DirectoryList.FontSize = args.FontSize;
        }

        /// <summary>
        /// Leaves the events Loaded follows; the next Loaded follows them again and re-reads the values.
        /// </summary>
        private void BaseControlUnloaded(object sender, RoutedEventArgs e)
        {
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        private void AddRemoveColumnsClick(object sender, RoutedEventArgs e)
            {
                
                // Modal dialog over the stored column info; ShowDialog blocks until it closes.
                var window =
                    new AddRemoveColumnsDialog(new AddRemoveColumnsDialogDataContext(LayoutService.Instance.layout.DirectoryGridViewColumnsInfo)) { Owner = Application.Current.MainWindow };
                window.ShowDialog();
            
        }

        /// <summary>
        /// Waits briefly so the control can finish loading, then sets the department combo box to
        /// the data context's saved index on the UI thread. An index of -1 means no saved
        /// department and leaves the box as it is.
        /// </summary>
        private void SelectDepartments()
        {
            Thread.Sleep(100);

            if (mDataContext.SelectedDepartmentIndex != -1)
            {                
                cb.Dispatcher.BeginInvoke(new Action(() => cb.SelectedIndex = mDataContext.SelectedDepartmentIndex), DispatcherPriority.Normal);                

            }
        }

        /// <summary>
        /// Applies the bold setting to both context menus together.
        /// </summary>
        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            contextMenu.FontWeight = (args.IsBold) ? FontWeights.Bold : FontWeights.Normal;
            contextMenu_DirectoryList.FontWeight = (args.IsBold) ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
