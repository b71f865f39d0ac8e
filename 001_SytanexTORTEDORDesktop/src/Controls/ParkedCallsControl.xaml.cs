/*
 * Shows parked calls in a list whose grid columns are built in code, ordered by positions kept in
 * LayoutService, and saved back when a header is moved. An Active DirectCallVM dragged onto the
 * list is parked through EventManager. A selected parked call can be dragged out once the pointer
 * passes the system drag threshold, and double-clicking an item unparks it. The context menu takes
 * its font size and weight from the profile on Loaded, then follows EventManager events until
 * Unloaded. Hovering a non-empty note opens one notes window per number.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Collections.Calls;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.Logging;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    public partial class ParkedCallsControl : BaseControl
    {
        #region Properties

        /// <summary>
        /// Set and cleared only by the list box focus handlers, so it tracks whether the list has
        /// focus.
        /// </summary>
        public bool HasFocus;
        /// <summary>
        /// Set on each left-button press and cleared only after a drag attempt, so small moves
        /// below the threshold keep it set.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Press position taken with GetPosition(null), relative to the root, and compared with
        /// later move positions taken the same way.
        /// </summary>
        private Point _firstPoint;

        public ParkedCall SelectedItem
        {
            // Null when nothing is selected or the selection is not a ParkedCall.
            get { return ParkedCallsListBox.SelectedItem as ParkedCall; }
        }

        #endregion

        #region Constructor

        public ParkedCallsControl()
        {
            InitializeComponent();
            DataContext = new ParkedCallDataContext();
            ColumnSetup();
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each column reuses a DisplayMemberBinding or a cell template from the XAML, and
        /// LayoutService supplies its stored display index.
        /// </summary>
        private void ColumnSetup()
        {

            var customGridViewColumns = new List<CustomGridViewColumn>();

            const string columnName = "Caller";
            var callerColumn = new CustomGridViewColumn
            {
                DisplayMemberBinding = CallStartTimeCGVC.DisplayMemberBinding,
                Header = columnName,
                DisplayIndex = LayoutService.Instance.GetParkGridViewColumnDisplayIndex(columnName, columnName, 0),
                ColumnId = columnName
            };
            customGridViewColumns.Add(callerColumn);

            const string number = "Number";           
            var numberColumn = new CustomGridViewColumn
            {
                CellTemplate = (DataTemplate)FindResource("NumberCell"),
                Header = number,
                DisplayIndex = LayoutService.Instance.GetParkGridViewColumnDisplayIndex(number, number, 1),
                ColumnId = number
            };
            customGridViewColumns.Add(numberColumn);

            const string comment = "Comments";            
            var commentsColumn = new CustomGridViewColumn
            {
                DisplayMemberBinding = CallDurationCGVC.DisplayMemberBinding,

                Header = comment,
                DisplayIndex = LayoutService.Instance.GetParkGridViewColumnDisplayIndex(comment, comment, 2),
                ColumnId = comment
            };
            customGridViewColumns.Add(commentsColumn);

            const string customer = "Company";            
            var companyColumn = new CustomGridViewColumn
            {
                DisplayMemberBinding = CompanyNameCGVC.DisplayMemberBinding,

                Header = customer,
                DisplayIndex = LayoutService.Instance.GetParkGridViewColumnDisplayIndex(customer, customer, 3),
                ColumnId = customer
            };
            customGridViewColumns.Add(companyColumn);

            const string note = "Note";            
            var noteColumn = new CustomGridViewColumn
            {
                DisplayMemberBinding = NoteCGVC.DisplayMemberBinding,

                Header = note,
                DisplayIndex = LayoutService.Instance.GetParkGridViewColumnDisplayIndex(note, note, 4),
                ColumnId = note
            };
            customGridViewColumns.Add(noteColumn);

            // The XAML columns are removed here so only the five built copies remain.
            ParkedCallsGrid.Columns.Clear();
            // The size handler sizes CallDurationCGVC and CompanyNameCGVC: point them at the
            // copies shown.
            CallDurationCGVC = commentsColumn;
            CompanyNameCGVC = companyColumn;

            // Adding in DisplayIndex order restores the saved layout; if Note is stored at 0, it
            // comes first. OrderBy is stable, so equal indexes keep the build order.
            foreach (var item in customGridViewColumns.OrderBy(vm => vm.DisplayIndex))
                ParkedCallsGrid.Columns.Add(item);
            
            //Notify when the item is changed
            ParkedCallsGrid.Columns.CollectionChanged += ParkPanelColumnOrderChanged;

            ParkedCallsListBox.View = ParkedCallsGrid;
        }

        private void ParkPanelColumnOrderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Only Move reports a header drag; Add, Remove and Reset are ignored.
            if (e.Action != NotifyCollectionChangedAction.Move) return;
            
            var movedColumn = e.NewItems.Cast<CustomGridViewColumn>().FirstOrDefault();
            // Only the moved column's index is stored. Dragging Company from 3 to 0 stores Company
            // as 0, and the columns it pushed aside are not rewritten.
            LayoutService.Instance.UpdateParkGridViewColumnsInfo(movedColumn.ColumnId, e.NewStartingIndex);
        }
        #endregion

      
        /// <summary>
        /// A DirectCallVM gets Copy only when it is Active, otherwise None. Data without one keeps
        /// its default effect, and the event is always marked handled.
        /// </summary>
        private void ParkedCallsDragOver(Object sender, DragEventArgs e)
        {
            var dcvm = (DirectCallVM)e.Data.GetData(typeof(DirectCallVM));

            if (e.Data != null)
            {
                if (e.Data.GetDataPresent(typeof (DirectCallVM)))
                {
                    // The call needs to be Active, otherwise it cannot be parked
                    if (dcvm != null && dcvm.State == CallStates.Active)
                    {
                        e.Effects = DragDropEffects.Copy;                       
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
            }
            e.Handled = true;
        }

        private void ParkedCallsDragDrop(Object sender, DragEventArgs e)
        {
            Logger.Log("DrangDrop On Parks!");           
            // Checks presence, null and Active state again before handing the call to
            // EventManager.ParkCall.
            if (!e.Data.GetDataPresent(typeof(DirectCallVM)))
                return;

            var call = (DirectCallVM)e.Data.GetData(typeof(DirectCallVM));
            if (call == null)
                return;

            // The call needs to be Active, otherwise it cannot be parked
            if (call.State != CallStates.Active)
                return;

            EventManager.ParkCall(call);
        }

        private void ParksMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
            // With a null event the flag is set but the stored press point is kept.
            if (e != null) 
                _firstPoint = e.GetPosition(null);
        }

        private void ParksMouseMove(Object sender, MouseEventArgs e)
        {
            if (!_mouseDown)
                return;

            // The drag source is whatever is selected, not the item under the pointer.
            var parked = (ParkedCallVM)ParkedCallsListBox.SelectedItem;
            if (parked == null)
                return;

            if (e != null)
            {
                var second = e.GetPosition(null);
                var dragDiference = _firstPoint - second;

                // A drag starts only while the left button is held and the move exceeds the
                // minimum on at least one axis. For example, with minimums of 4, a move of (3, 2)
                // returns early and (5, 0) proceeds.
                if ((e.LeftButton != MouseButtonState.Pressed) ||
                    ((Math.Abs(dragDiference.X) <= SystemParameters.MinimumHorizontalDragDistance) &&
                    (Math.Abs(dragDiference.Y) <= SystemParameters.MinimumVerticalDragDistance)))
                    return;
            }

            try
            {
                // DoDragDrop blocks until the drop ends; a failure is only logged.
                DragDrop.DoDragDrop(ParkedCallsListBox, parked, DragDropEffects.All);
            }
            catch (Exception ex)
            {
                Logger.Log("Exception occured: " + ex.Message, Logger.LEVEL.ERROR);
            }             
      
                   
            // Cleared after every attempt, so the next drag needs a new press.
            _mouseDown = false;
        }

      
        private void ParkedCallsControlSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            // After ColumnSetup these fields point at the built Comments and Company columns. Each
            // takes a third of the control width, so 600 gives 200 each.
            if (CallDurationCGVC != null)
                CallDurationCGVC.Width = (ActualWidth / 3.0);

            if (CompanyNameCGVC != null)
                CompanyNameCGVC.Width = (ActualWidth / 3.0);
        }


        private void ParkedCallsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-evaluates the toolbar for the new selection.
            UpdateToolbar();
        }
       
        private void ParkedCallListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = true;
        }

        private void ParkedCallListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = false;
        }

        private void ParkedCalls_DragEnter(object sender, DragEventArgs e)
        {
            // Data that is not a DirectCallVM leaves the effects unchanged.
            var dcvm = (DirectCallVM)e.Data.GetData(typeof(DirectCallVM));

            // Make sure the call could be parked
            if (dcvm == null)
                return;

            // The call needs to be Active, otherwise it cannot be parked
            if (dcvm.State != CallStates.Active)
                e.Effects = DragDropEffects.None;
        }

        private void NoteMouseEnter(object sender, MouseEventArgs e)
        {
            // Only hovers that start on a TextBlock count, and the ParkedCallVM comes from its
            // DataContext.
            var textBlock = e.OriginalSource as TextBlock;

            if (textBlock == null)
                return;

            var call = textBlock.DataContext as ParkedCallVM;

            // Empty notes open nothing.
            if (call == null || call.Note.Length == 0)
                return;

            // Avoids a second window for the same number and Park type.
            if (NotesList.IsAlreadyOpened(call.Number, NotesTypes.Park))
                return;

            // Owning the window by the main window keeps it tied to the application's main window.
            var nl = new NotesList(call.Number, NotesTypes.Park) {Owner = Application.Current.MainWindow};
            nl.Show();
        }

        private void BaseControlLoaded(object sender, RoutedEventArgs e)
        {
            //Set current zoom size
            ParkedCallsContextMenu.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            ParkedCallsContextMenu.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;

            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;

        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            ParkedCallsContextMenu.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            ParkedCallsContextMenu.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// The events are reached through the EventManager type and are removed here. Without this
        /// they would keep a reference to the control and update its menu after it is unloaded.
        /// </summary>
        private void BaseControlUnloaded(object sender, RoutedEventArgs e)
        {
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        #region Unpark

        private void ParkedCallsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // e.GetPosition is passed so GetCurrentItem can find the item under the pointer. A
            // miss or a non-ParkedCall item does nothing.
            ParkedCall call = GetCurrentItem<ParkedCall>(ParkedCallsListBox, e.GetPosition);
            if (call == null)
                return;
            // Unparking is left to EventManager; the list only reports which call was
            // double-clicked.
            EventManager.UnparkCall(call);
        }

        #endregion

     
    }
}
