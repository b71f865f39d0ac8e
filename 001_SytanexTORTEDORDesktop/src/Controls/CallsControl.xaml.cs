/*
 * A WPF control that shows calls in a grid view and restores the column order from the layout
 * service, saving each column move the user makes. Double-clicking a row answers a ringing call or
 * toggles hold on a held call. Dragging a row starts a drag of its call. Dropping onto a row joins
 * two direct calls, or conferences in a directory or speed-dial number. A parked call dropped
 * anywhere is reverted. Context-menu font size and weight follow the profile from Loaded until
 * Unloaded. The control also tracks focus in HasFocus, opens a notes window when the pointer
 * enters a note, and swallows Ctrl+A.
 */
namespace Sytanex.TORTEDOR.Desktop.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Sytanex.TORTEDOR.Collections.Calls;
    using Sytanex.TORTEDOR.CommandManagers;
    using Sytanex.TORTEDOR.Desktop.Helpers;
    using Sytanex.TORTEDOR.Desktop.Windows;
    using Sytanex.TORTEDOR.EventManagers.Classes;
    using Sytanex.TORTEDOR.EventsArgs.Events;
    using Sytanex.TORTEDOR.Models.BaseEntities;
    using Sytanex.TORTEDOR.Models.Entities.Calls;
    using Sytanex.TORTEDOR.Models.States;
    using Sytanex.TORTEDOR.Services.Config;
    using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
    using Sytanex.TORTEDOR.ViewModels.Entities.Directory;
    using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;
    using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

    /// <summary>
    /// Interaction logic for CallsControl.xaml
    /// </summary>
    public partial class CallsControl : BaseControl
    {
        #region Data members
        /// <summary>
        /// Window-relative position of the last left-button press. CallsMouseMove measures pointer
        /// travel from here to decide whether a drag has begun.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// True only while DoDragDrop is running. Because that call blocks until the drop ends,
        /// this flag keeps mouse-move events raised during the drag from starting a second drag.
        /// </summary>
        private bool isDraging;

        /// <summary>
        /// Set by the list box's GotFocus and LostFocus handlers, so it reflects whether the list
        /// itself holds focus.
        /// </summary>
        public bool HasFocus;
        #endregion

        #region Props 
        /// <summary>
        /// Reads and writes the list box's selection index directly; the standard selector value -1
        /// means nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.CallsListBox.SelectedIndex;
            }
            set
            {
                this.CallsListBox.SelectedIndex = value;
            }
         }
        /// <summary>
        /// Returns the list box's own selected-items collection rather than building a separate
        /// list.
        /// </summary>
        public IList SelectedItems
        {
            get
            {
                return this.CallsListBox.SelectedItems;
            }
        }
        #endregion
        #region Constructor
        public CallsControl()
        {
            InitializeComponent();
            // The data context is assigned before the columns are built, so the cell templates
            // added next bind against this DirectCallDataContext.
            this.DataContext = new DirectCallDataContext();

            InitializeColumns();
        }

        /// <summary>
        /// Builds six columns. Each one asks LayoutService for its display index, passing the
        /// column id, a header (empty for the selection column) and a default position from 0 to 5.
        /// The columns are then added in ascending index order, so a saved layout decides the order
        /// they appear in.
        /// </summary>
        private void InitializeColumns()
        {

            List<CustomGridViewColumn> gvColumnList = new List<CustomGridViewColumn>();            

            var selectColumnId = "Select";
            // The selection column has a fixed width of 75, no header and sorting turned off.
            // Every other column is a sortable CustomGridViewColumn whose header is its id.
            FixedWidthColumn selectColumn = new FixedWidthColumn()
            {
                FixedWidth = 75,
                CellTemplate = (DataTemplate)this.FindResource("SelectionCell"),
                IsSortable = false,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(selectColumnId, string.Empty, 0),
                ColumnId = selectColumnId
            };
            gvColumnList.Add(selectColumn);

            var entityColumnId = "Entity";
            CustomGridViewColumn callerColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)this.FindResource("EntityCell"),
                Header = entityColumnId,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(entityColumnId, entityColumnId, 1),
                ColumnId = entityColumnId
            };
            gvColumnList.Add(callerColumn);

            var callerAddInfoColumnId = "CallerAddInfo";
            CustomGridViewColumn callerAddInfoColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)this.FindResource("CallerAddInfoCell"),
                Header = callerAddInfoColumnId,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(callerAddInfoColumnId, callerAddInfoColumnId, 2),
                ColumnId = callerAddInfoColumnId
            };
            gvColumnList.Add(callerAddInfoColumn);

            var timeColumnId = "Time";
            CustomGridViewColumn timeColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)this.FindResource("TimeCell"),
                Header = timeColumnId,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(timeColumnId, timeColumnId, 3),
                ColumnId = timeColumnId
            };
            gvColumnList.Add(timeColumn);

            var assignColumnId = "OF";
            CustomGridViewColumn assignColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)this.FindResource("AssignCell"),
                Header = assignColumnId,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(assignColumnId, assignColumnId, 4),
                ColumnId = assignColumnId
            };
            gvColumnList.Add(assignColumn);

            var noteColumnId = "Note";
            CustomGridViewColumn noteColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)this.FindResource("NoteCell"),
                Header = noteColumnId,
                DisplayIndex = Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.GetCallGridViewColumnDisplayIndex(noteColumnId, noteColumnId, 5),
                ColumnId = noteColumnId
            };
            gvColumnList.Add(noteColumn);

            // Clearing first ensures only the columns built here remain, whatever the view held
            // before.
            this.gridView.Columns.Clear();

            // OrderBy is a stable sort, so columns that report the same display index keep the
            // order they were declared in. For example, if both Entity and Time report 1, Entity
            // still comes before Time.
            foreach (var col in gvColumnList.OrderBy(c => c.DisplayIndex))
            {
                this.gridView.Columns.Add(col);
            }

            // The handler is attached only after the initial Add calls. Those notifications
            // therefore never reach it, and it sees only later changes such as header drags.
            this.gridView.Columns.CollectionChanged += Columns_CollectionChanged;

            CallsListBox.View = this.gridView;
        }
        
        /// <summary>
        /// A header drag raises a Move action on the column collection. Only the moved column's id
        /// and its new index are passed to LayoutService; columns shifted by the move are not
        /// reported here.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A Move notification carries the single moved column in NewItems.
                var col = e.NewItems.Cast<CustomGridViewColumn>().FirstOrDefault();

                Sytanex.TORTEDOR.Services.Config.LayoutService.Instance.UpdateCallGridViewColumnsInfo(col.ColumnId, e.NewStartingIndex);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Applies the current profile's font size and boldness to the context menu, then
        /// subscribes to change events. The matching unsubscribe in CallsControlUnloaded keeps the
        /// EventManager events from holding the control after it leaves the tree.
        /// </summary>
        private void CallsControlLoaded(object sender, RoutedEventArgs e)
        {
            ContextMenu1.FontSize = Sytanex.TORTEDOR.Services.Config.ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            ContextMenu1.FontWeight = Sytanex.TORTEDOR.Services.Config.ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        /// <summary>
        /// Keeps the context menu's font size in step with profile changes raised while the control
        /// is loaded.
        /// </summary>
        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            ContextMenu1.FontSize = args.FontSize;
        }

        /// <summary>
        /// Maps the bold flag to Bold or Normal, the same mapping used at load time.
        /// </summary>
        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            ContextMenu1.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Removes both handlers added in CallsControlLoaded; a later Loaded adds them again.
        /// </summary>
        private void CallsControlUnloaded(object sender, RoutedEventArgs e)
        {
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        /// <summary>
        /// Finds the call under the pointer; a double-click on empty space yields null and does
        /// nothing. A ringing call is answered, a held call is toggled with HoldUnholdCall, and any
        /// other state is ignored.
        /// </summary>
        private void CallsControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var currentItem = GetCurrentItem<Call>(CallsListBox, e.GetPosition);
            if (currentItem == null)
            {
                return;
            }

            switch (currentItem.State)
            {
                case CallStates.Ringing:
                    currentItem.AnswerCall();
                    break;
                case CallStates.OnHold:
                    currentItem.HoldUnholdCall();
                    break;
                case CallStates.Active:
                default:
                    break;
            }
        }

        private void CallsListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            return;
        }

        #region Drag and drop

        /// <summary>
        /// Captured relative to the window, the same frame CallsMouseMove uses, so the two
        /// positions can be subtracted.
        /// </summary>
        private void CallsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only when several conditions hold together. The left button must be down,
        /// no drag may be running, the pointer must be over a list item whose data context is a
        /// Call, and the pointer must have moved past the system minimum drag distance on either
        /// axis. For example, a move of 1 horizontally and 20 vertically qualifies whenever the
        /// vertical minimum is below 20.
        /// </summary>
        private void CallsMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!isDraging)
                {
                    var src = e.OriginalSource as DependencyObject;
                    var lvi = GetListViewItem(src);
                    if (lvi != null)
                    {
                        var callToDrag = (Call)lvi.DataContext;
                        if (callToDrag != null)
                        {
                            Point mousePos = e.GetPosition(null);
                            Vector diff = startPoint - mousePos;

                            if (e.LeftButton == MouseButtonState.Pressed)
                            {
                                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                                {
                                    this.isDraging = true;
                                    // DoDragDrop returns only when the drop completes or is
                                    // cancelled, and the dragged payload is the Call object
                                    // itself.
                                    DragDrop.DoDragDrop(CallsListBox, callToDrag, DragDropEffects.All);
                                    this.isDraging = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Over a row, the handler accepts Copy for a direct call, directory entry or speed dial,
        /// but refuses a direct call dragged onto its own row. Over empty space, only a parked call
        /// is accepted. All other cases give None.
        /// </summary>
        private void CallsListDragOver(object sender, DragEventArgs e)
        {
            var currentItem = GetCurrentItem<DirectCallVM>(CallsListBox, e.GetPosition);
            if (currentItem != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)) ||
                    e.Data.GetDataPresent(typeof(DirectoryEntityVM)) ||
                    e.Data.GetDataPresent(typeof(SpeedDialVM)))
                {
                    var draggedCall = e.Data.GetData(typeof(DirectCallVM)) as DirectCallVM;
                    // Compares the target row's item with the dragged item using ==; a match means
                    // a call would be dropped onto itself.
                    if (draggedCall != null && currentItem == draggedCall)
                    {
                        e.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            if (currentItem == null)
            { 
                e.Effects = DragDropEffects.None;
                if (e.Data.GetDataPresent(typeof(ParkedCallVM)))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }

            // Marking the event handled keeps the effects chosen here from being overridden by
            // default handling.
            e.Handled = true;
        }

        /// <summary>
        /// The parked-call check runs before the row lookup matters, so a parked call is handled
        /// wherever it lands. The remaining actions need a row under the pointer and take the first
        /// payload type present, in order: direct call, directory entry, speed dial.
        /// </summary>
        private void CallsListDragDrop(object sender, DragEventArgs e)
        {
            var currentItem = GetCurrentItem<DirectCall>(CallsListBox, e.GetPosition);

            if (e.Data.GetDataPresent(typeof(ParkedCallVM)))
            { 
                var parkedCall = (ParkedCall)e.Data.GetData(typeof(ParkedCallVM));
                // Reverting happens only when an AppWindow ancestor is found in the visual tree.
                var app = FindUpVisualTree<AppWindow>(this);

                if (app != null)
                {
                    EventManager.RevertCall(parkedCall);
                }
            }

            if (currentItem == null)
            {
                return;
            }

            if (e.Data.GetDataPresent(typeof(DirectCallVM)))
            {
                var draggedCall = (DirectCallVM)e.Data.GetData(typeof(DirectCallVM));
                // The join list holds the dragged call followed by the call it was dropped on, and
                // the dragged call is also passed as the first argument to JoinCalls.
                var selectedCalls = new List<Call>
                    {
                        draggedCall,
                        currentItem
                    };
                EventManager.JoinCalls(draggedCall, selectedCalls);
            }
            else if (e.Data.GetDataPresent(typeof(DirectoryEntityVM)))
            {
                var selectedDirectory =
                    (DirectoryEntityVM)e.Data.GetData(typeof(DirectoryEntityVM));
                // Conferences the directory entry's main number into the target call, with false
                // passed as the third argument. The speed-dial branch below does the same with its
                // own Number.
                EventManager.Conference(currentItem, selectedDirectory.MainNumber, false);
            }
            else if (e.Data.GetDataPresent(typeof(SpeedDialVM)))
            {
                var selectedSpeedDial = (SpeedDialVM)e.Data.GetData(typeof(SpeedDialVM));
                EventManager.Conference(currentItem, selectedSpeedDial.Number, false);
            }
        }

        private void GridLayoutUpdated(object sender, EventArgs e)
        {

        }

        private void CallsListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = false;
        }

        private void CallsListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = true;
        }

        #endregion
        #endregion

        /// <summary>
        /// Opens a notes window for the hovered call's number. Nothing happens if the element is
        /// not a TextBlock bound to a DirectCallVM, if the note is empty, or if a notes window for
        /// that number is already open.
        /// </summary>
        private void NoteMouseEnter(object sender, MouseEventArgs e)
        {
            var element = e.OriginalSource as TextBlock;
            if (element == null)
            {
                return;
            }

            var call = element.DataContext as DirectCallVM;
            if (call == null || call.Note.Length == 0)
            {
                return;
            }

            if (NotesList.IsAlreadyOpened(call.Number, NotesTypes.EntityCall))
            {
                return;
            }

            // Owning the window by the main window keeps it above that window and ties its
            // lifetime to it.
            var windowNotes = new NotesList(call.Number, NotesTypes.EntityCall)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            windowNotes.Show();

        }

        /// <summary>
        /// Handling Ctrl+A with either Ctrl key in the preview phase keeps the list box from
        /// running its select-all command.
        /// </summary>
        private void CallsListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.A)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    e.Handled = true;
                }
            }
        }




    }
}
