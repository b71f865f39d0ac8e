/*
 * Shows one tab of speed dials as a sortable grid. From the saved layout it builds the grid's
 * columns, and it lets the user edit names and numbers inline, dial by double click, drag entries
 * out, and drop calls or directory entries in. Every data operation goes through the tab's
 * DataContext as ISpeedDials. SpeedDialDataContext and SearchAllSpeedDialDataContext are used
 * where their own members are needed. Edits made in the search-all tab travel through a static
 * event shared by every tab, and the tab whose Title matches the edited item applies them. The
 * constructor subscribes to static events, so RemoveEventHandlers must run before a tab is
 * dropped. A mouse down records the start point and the clicked item, and the drag, context-menu
 * and last-selected logic then use them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using C1.WPF;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.Directory;
using Sytanex.TORTEDOR.ViewModels.Entities.Lines;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;
using System.Windows.Media;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Data;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Windows;
using System.Collections.Specialized;
using Sytanex.TORTEDOR.Desktop.Properties;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for SpeedDialTabItem.xaml
    /// </summary>
    public partial class SpeedDialTabItem : C1TabItem
    {
        #region Method delegates

        /// <summary>
        /// Matches the signature of DragEventArgs.GetPosition and MouseEventArgs.GetPosition, so
        /// the same hit-test helpers work during both drag and mouse events.
        /// </summary>
        protected delegate Point GetPositionDelegate(IInputElement element);

        #endregion

        #region Private fields

        /// <summary>
        /// Speed dial under the pointer at the last mouse down. It is null when the press was
        /// outside any row. It tells when the user has clicked a different row, and it is what gets
        /// pushed to the data context as the last selected item.
        /// </summary>
        private SpeedDial _clickedItem;
        /// <summary>
        /// Pointer position at the last mouse down, relative to the root of the tree. Mouse move
        /// measures from the same coordinate space to decide when a drag starts.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// Set while DragDrop.DoDragDrop runs, because that call blocks until the drop ends. This
        /// stops mouse-move events raised during the drag from starting a second drag.
        /// </summary>
        private bool _draggingInProgress;

        /// <summary>
        /// Header of the column sorted last. A second click on the same header flips the direction.
        /// A click on another header removes the arrow template from this one.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        /// <summary>
        /// Starts as Descending, but a first click on any header sorts Descending anyway, because
        /// the direction only toggles when the same header is clicked again.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Descending;

        private string _id;

        /// <summary>
        /// Static, so every tab instance shares one invocation list. SaveChanges raises it, and
        /// each subscribed tab filters on its own Title. An entry edited in the search-all tab is
        /// therefore updated in the tab it belongs to.
        /// </summary>
        private static EventHandler<UpdateSpeedDialEventArg> UpdateSpeedDialEventHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets Title after the parameterless constructor has run. The Title setter reads btnEdit,
        /// which only exists after InitializeComponent.
        /// </summary>
        public SpeedDialTabItem( string title ) : this()
        {
            Title = title;
        }

        public SpeedDialTabItem()
        {
            // Must come first: the subscriptions and ResetResultsView below use the named elements
            // (SpeedDialList, ContextMenu) that this creates.
            this.InitializeComponent();

            // These subscriptions are to static events that outlive the tab. RemoveEventHandlers
            // undoes each of them; without that, a removed tab would stay reachable and keep
            // reacting to updates.
            UpdateSpeedDialEventHandler += UpdateSpeedDial;
            SearchAllSpeedDialDataContext.DeleteSpeedDialEventHandler += DeleteSpeedDial;

            // Builds the grid columns right away, so the list has its layout before the first data
            // arrives. The same rebuild runs again whenever SpeedDialGridUpdateEvent fires.
            ResetResultsView();

            EventManager.SpeedDialGridUpdateEvent += SpeedDialGridUpdateEvent;

            // The starting font size comes from the profile. The handler subscribed next keeps it
            // in line with later changes; weight is handled the same way below.
            ContextMenu.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            ContextMenu.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent( object obj, ChangeFontSizeEventArg args )
        {
            ContextMenu.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent( object obj, ChangeFontWeightEventArg args )
        {
            ContextMenu.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Removes what the constructor added to the static events, once the tab is deleted or
        /// the tabs are rebuilt.
        /// </summary>
        internal void RemoveEventHandlers()
        {
            UpdateSpeedDialEventHandler -= UpdateSpeedDial;
            SearchAllSpeedDialDataContext.DeleteSpeedDialEventHandler -= DeleteSpeedDial;
            EventManager.SpeedDialGridUpdateEvent -= SpeedDialGridUpdateEvent;
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Never returns null. When the DataContext is not ISpeedDials, the caller gets a fresh
        /// empty list, so adding to that list changes nothing stored.
        /// </summary>
        public List<SpeedDial> SpeedDials
        {
            get
            {
                var info = DataContext as ISpeedDials;
                return info != null ? info.GetStoredSpeedDials() : new List<SpeedDial>();
            }
        }

        /// <summary>
        /// The tab header doubles as the title. Other tabs match on it to route update and delete
        /// events, and the edit handlers compare it with the search-all header.
        /// </summary>
        public string Title
        {
            get { return Header as string; }
            set
            {
                Header = value;

                // Only the search-all tab loses its edit button. The button is hidden but still
                // takes up space. Any other title just becomes the header.
                if ( !LanguageService.Current.SpeedDialControlSearchAllTabHeader.Equals( value ) )
                    return;

                btnEdit.IsEnabled = false;
                btnEdit.Visibility = Visibility.Hidden;
            }
        }

        public bool IsPublic { get; set; }

        /// <summary>
        /// Only this assembly can assign Id and Owner. Outside code can read them but not change
        /// which stored tab this control stands for.
        /// </summary>
        public string Id
        {
            get { return _id; }
            internal set { _id = value; }
        }

        public string Owner { get; internal set; }

        #endregion

        #region Event handlers

        /// <summary>
        /// Raised through the shared static event. The Title check makes only the tab that owns the
        /// edited entry apply it. An event for "Sales" is ignored by every tab not titled "Sales".
        /// </summary>
        private void UpdateSpeedDial( object sender, UpdateSpeedDialEventArg updateSpeedDialEventArg )
        {
            if ( Title != updateSpeedDialEventArg.Title )
                return;

            var speedDials = DataContext as ISpeedDials;

            if ( speedDials == null )
                return;

            speedDials.UpdateSpeedDial(updateSpeedDialEventArg.SpeedDial);
        }

        /// <summary>
        /// Counterpart of UpdateSpeedDial for deletions raised by SearchAllSpeedDialDataContext. It
        /// uses the same title filter and leaves the removal to the tab's own data context.
        /// </summary>
        private void DeleteSpeedDial( object sender, DeleteSpeedDialEventArg deleteSpeedDialEventArg )
        {
            if ( Title != deleteSpeedDialEventArg.Title )
                return;

            var speedDials = DataContext as ISpeedDials;

            if ( speedDials == null )
                return;

            speedDials.DeleteSpeedDial( deleteSpeedDialEventArg.SpeedDial );
        }

        private void NewMenuItemClick( object sender, RoutedEventArgs e )
        {
            // The tab only asks its hosting SpeedDialControl to add a tab. When no such ancestor
            // or owner window is found, the click does nothing.
            var speedDialControl = FindParent<SpeedDialControl>(this);
            
            if (speedDialControl != null)
            {
                speedDialControl.NewTab();
            }
        }

        private void RenameMenuItemClick( object sender, RoutedEventArgs e )
        {
            var tabNameWindow = new TabNameWindow();
            // ShowDialog returns a nullable bool, so it is cast here. The rename goes ahead only
            // when the dialog was accepted and a name was entered.
            if ((bool) tabNameWindow.ShowDialog() && (bool) tabNameWindow.DialogResult &&
                tabNameWindow.TabName != null)
            {
                var dataContext = base.DataContext as SpeedDialDataContext;
                if (dataContext != null)
                {
                    // Writes the new name to both the visible header and the data context, so the
                    // header and the stored tab name stay the same. Data contexts of other types
                    // leave the name unchanged.
                    Header = dataContext.Header = tabNameWindow.TabName;
                }
            }
        }

        private void DeleteMenuItemClick( object sender, RoutedEventArgs e )
        {
            // Nothing is removed unless the user confirms with OK. The owning SpeedDialControl
            // then removes this tab.
            MessageBoxResult messageResult = CustomMessageBox.Show( Properties.Resources.SpeedDialDeleteMessage,
                                                              LanguageService.Current.SpeedDialDelete,
                                                              MessageBoxButton.OKCancel );
            if ( messageResult == MessageBoxResult.OK )
            {
                var speedDials = DataContext as ISpeedDials;
                if ( speedDials == null )
                    return;

                SpeedDialControl speedDialControl = FindParent<SpeedDialControl>(this);
                if ( speedDialControl != null ) speedDialControl.RemoveTab( this );
            }
        }

        /// <summary>
        /// Dials the selected speed dial on a double click. Right-button double clicks and
        /// column-header clicks are ignored.
        /// </summary>
        private void SpeedDialListMouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            if ( e.ChangedButton == MouseButton.Right ) return;
            if ( Mouse.DirectlyOver.GetType() == typeof ( GridViewColumnHeader ) ) return;

            // The click must land inside a row. FindAncestor climbs from the clicked element and
            // returns null when no ListViewItem lies above it.
            if ( FindAncestor( e.OriginalSource as DependencyObject ) == null ) return;
            if ( FindAncestor(e.OriginalSource as DependencyObject ).GetType() != typeof(ListViewItem)) return;

            DependencyObject d = (DependencyObject)e.OriginalSource;

            // A double click whose direct source is a Control is left to that control, so it does
            // not place a call.
            if ( d is Control ) return;

            var speedDials = DataContext as ISpeedDials;
            if ( speedDials == null ) return;

            var item = speedDials.SelectedSpeedDial;
            if ( item == null ) return;

            Logger.Log( "Dial On Double Click: btnDial_Click...", Logger.LEVEL.DEBUG );

            // While the name editor of this entry is visible, the double click belongs to editing,
            // so nothing is dialled.
            if ( item.EditNameVisibility == "Visible" )
                return;

            var lineVM = EventManager.GetSelectedLine();
            if ( lineVM == null )
                return;

            AppWindow window = FindParent<AppWindow>(this);
            if ( window == null )
                return;

            // The number box shows the stored number as written. The call itself uses the number
            // after DialRuleService has applied the dial rules.
            window.txtNumber_Update(item.Number);
            var dialedNumber = DialRuleService.Current.ApplyDialRules(item.Number);

            // A silenced line still gets its number box filled, but no call is placed on it.
            if ( !lineVM.IsSilenced )
            {
                EventManager.MakeCall( lineVM.MAC, lineVM.Number, dialedNumber, lineVM.Partition );
            }
        }

        #region Inline edit controls

        /// <summary>
        /// Ends inline editing by hiding both editors of the entry being edited. It does nothing
        /// unless there is both a selected and an edited entry.
        /// </summary>
        private void SpeedDialListEdit()
        {
            ISpeedDials context = DataContext as ISpeedDials;

            if ( context == null || context.SelectedSpeedDial == null || context.EditedSpeedDial == null )
                return;

            context.EditedSpeedDial.EditNameVisibility = "Hidden";
            context.EditedSpeedDial.EditNumberVisibility = "Hidden";
        }

        /// <summary>
        ///     Fired when the TabItem's contents are dragged over.
        /// </summary>
        private void C1TabItem_DragEnter(object sender, DragEventArgs e)
        {
            // Only text inside a row reacts, and only while a call is being dragged. Row text that
            // is not a plain number is underlined as a drop hint.
            var li = GetCurrentItemAsListviewItem(this.SpeedDialList, e.GetPosition);

            if (li != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                {
                    DependencyObject source = e.OriginalSource as DependencyObject;

                    if (source != null)
                    {
                        if (source.GetType() == typeof(TextBlock))
                        {
                            TextBlock textBlock = (TextBlock)source;
                            if (!string.IsNullOrEmpty(textBlock.Text))
                            {
                                // The pattern accepts only positive integers without a leading
                                // zero. "1024" is left plain, while "Reception" or "0123" get
                                // underlined.
                                if (!Regex.IsMatch(textBlock.Text, @"^[1-9][0-9]*$"))
                                {
                                    textBlock.TextDecorations = TextDecorations.Underline;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Removes the underline when the pointer leaves the associated element.
        /// </summary>
        private void C1TabItem_DragLeave(object sender, DragEventArgs e)
        {
            // Clears the underline set by C1TabItem_DragEnter for the same kind of drag. Any text
            // block under a row loses it, whatever its content.
            var li = GetCurrentItemAsListviewItem(this.SpeedDialList, e.GetPosition);
            if (li != null)
            {
                if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                {
                    DependencyObject source = e.OriginalSource as DependencyObject;

                    if (source != null)
                    {
                        if (source.GetType() == typeof(TextBlock))
                        {
                            TextBlock textBlock = (TextBlock)source;
                            textBlock.TextDecorations = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the drag effect as the pointer moves. A call over a speed dial row gets Move and
        /// selects that row. A directory entry over a non-public tab gets Copy. Anything else gets
        /// None.
        /// </summary>
        private void SpeedDialTabItemDragOver( object sender, DragEventArgs e )
        {
            if ( e == null )
                return;
            
            SpeedDial sd = GetCurrentItem<SpeedDial>( this.SpeedDialList, new GetPositionDelegate( e.GetPosition ) );
            ListViewItem li = GetCurrentItemAsListviewItem( this.SpeedDialList, new GetPositionDelegate( e.GetPosition ) );

            if ( sd != null && e.Data.GetDataPresent( typeof ( DirectCallVM ) ) )
            {
                var directCallVM = e.Data.GetData( typeof ( DirectCallVM ) ) as DirectCallVM;
                if ( directCallVM == null )
                    return;

                e.Effects = DragDropEffects.Move;

                if ( li != null )
                {
                    li.IsSelected = true;
                }
            }
            else if ( e.Data.GetDataPresent( typeof( DirectoryEntityVM ) ) && !IsPublic )
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Marked handled in every branch, so the effect chosen here is the one the drag source
            // sees.
            e.Handled = true;
        }

        /// <summary>
        /// Returns the first realised row whose bounds contain the pointer. Rows without a
        /// generated container are skipped and can never match.
        /// </summary>
        private ListViewItem GetCurrentListViewItem( GetPositionDelegate getPosition )
        {
            for ( int i = 0; i < this.SpeedDialList.Items.Count; i++ )
            {
                ListViewItem listViewItem =
                    this.SpeedDialList.ItemContainerGenerator.ContainerFromIndex( i ) as ListViewItem;
                if ( listViewItem != null )
                {
                    if ( this.IsMouseOverTarget( listViewItem, getPosition ) )
                    {
                        return listViewItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Transfers a dropped call to the speed dial under the pointer, or adds a dropped
        ///     directory entry as a new speed dial.
        /// </summary>
        private void SpeedDialTabItemDragDrop( object sender, DragEventArgs e )
        {
            // Both drop kinds are checked one after the other. A payload holding a call and a
            // directory entry at once could trigger both the transfer and the add.
            if ( e == null )
                return;

            try
            {
                SpeedDialVM sdVm = GetCurrentItem<SpeedDialVM>(SpeedDialList, e.GetPosition);
                if (sdVm != null)
                {
                    if (e.Data.GetDataPresent(typeof(DirectCallVM)))
                    {
                        var dirCall = (DirectCallVM)e.Data.GetData(typeof(DirectCallVM));
                        if (dirCall != null)
                        {
                            var li = GetCurrentListViewItem(e.GetPosition);
                            if (li != null)
                            {
                                li.IsSelected = true;
                            }

                            // The call is transferred to the number of the speed dial it was
                            // dropped on, after dial rules are applied. The call's own line
                            // supplies the MAC, number, id and partition.
                            string number = DialRuleService.Current.ApplyDialRules(sdVm.Number);
                            CUCMCommandManager.TransferCall(dirCall.Line.MAC, dirCall.Line.Number, dirCall.Number,
                                                            number, dirCall.ID, dirCall.Line.Partition);
                        }
                    }
                }

                // Public tabs never take directory entries, which matches the None effect that
                // DragOver shows for them.
                if (e.Data.GetDataPresent(typeof(DirectoryEntityVM)) && !IsPublic)
                {
                    var directoryVM = e.Data.GetData( typeof( DirectoryEntityVM ) ) as DirectoryEntityVM;
                    if ( directoryVM == null )
                        return;

                    // The display name is built from whatever parts exist. First "Ann" and last
                    // "Lee" give "Ann Lee", "Ann" alone gives "Ann", and with both empty it stays
                    // "No Name".
                    var title = "No Name";
                    if ( !string.IsNullOrEmpty( directoryVM.FirstName ) &&
                         !string.IsNullOrEmpty( directoryVM.LastName ) )
                    {
                        title = string.Format( "{0} {1}", directoryVM.FirstName, directoryVM.LastName );
                    }
                    else
                    {
                        if ( !string.IsNullOrEmpty( directoryVM.FirstName ) )
                            title = directoryVM.FirstName;
                        else if ( !string.IsNullOrEmpty( directoryVM.LastName ) )
                            title = directoryVM.LastName;
                    }

                    // The built name is used as both the name and the display text, and this tab's
                    // Title becomes the entry's group. Email and department are copied from the
                    // directory entry.
                    var newSpeedDial = new SpeedDial( title, title, directoryVM.Number, Title, directoryVM.Partition )
                                           {
                                               Email = directoryVM.Mail,
                                               Department = directoryVM.Department
                                           };
                    LanguageService.Current.ApplyCallForwardStatus( newSpeedDial );
                    // The entry is added through EventManager, not the local data context. Any
                    // failure in the drop is only logged, and the drag source sees no error.
                    EventManager.AddSpeedDial( newSpeedDial );
                }
            }

            catch (Exception err)
            {
                Logger.Log("ex" + err.Message, Logger.LEVEL.ERROR);
                
            }
        }

        /// <summary>
        /// Looks for T starting at the parent of the given object, never at the object itself. If
        /// the visual tree ends at a Window with no match, it tries that window's Owner. A tab
        /// hosted in a separate window can still reach an ancestor in its owner, provided the owner
        /// is a T.
        /// </summary>
        private static T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            DependencyObject current = dependencyObject;
            DependencyObject previous = null;

            while (current != null)
            {
                previous = current;
                current = VisualTreeHelper.GetParent(current);

                if (current != null)
                {
                    var result = current as T;
                    if (result != null)
                        return result;
                }
            }

            var prevWindow = previous as Window;
            return prevWindow == null ? null : prevWindow.Owner as T;
        }

        /// <summary>
        ///     Determines if the mouse pointer is currently over the specified element.
        /// </summary>
        /// <param name="target">The element.</param>
        /// <param name="getPosition">The getPosition delegate to use.</param>
        /// <returns>True if the mouse is over over the element specified.</returns>
        protected bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            // A null target means the row has no generated container. Returning false lets the
            // callers skip such rows without checking them first.
            if (target == null)
                return false;

            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            Point mousePos = getPosition((IInputElement)target);
            return bounds.Contains(mousePos);
        }

        /// <summary>
        ///     Gets the current item in the ListView based on the position provided.
        /// </summary>
        /// <typeparam name="T">The type of element to retrieve.</typeparam>
        /// <param name="listView">The list view.</param>
        /// <param name="getPosition">Method to use to get the relative position.</param>
        /// <returns>Returns the item of type T.</returns>
        protected T GetCurrentItem<T>(ListView listView, GetPositionDelegate getPosition) where T : class
        {
            for (int i = 0; i < listView.Items.Count; ++i)
            {
                if (listView.ItemContainerGenerator != null)
                {
                    var item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (this.IsMouseOverTarget(item, getPosition))
                    {
                        return listView.Items[i] as T;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Same scan as GetCurrentItem, but it returns the row container so callers can select it
        /// or read its visuals.
        /// </summary>
        protected ListViewItem GetCurrentItemAsListviewItem(ListView listView, GetPositionDelegate getPosition)
        {
            for (int i = 0; i < listView.Items.Count; ++i)
            {
                if (listView.ItemContainerGenerator != null)
                {
                    var item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (this.IsMouseOverTarget(item, getPosition))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        private void SpeedDialListMouseDown( object sender, MouseButtonEventArgs e )
        {
            // A left press on a row other than the one clicked before closes any open inline
            // editor, so moving to another entry ends the edit.
            if ( e != null && e.ChangedButton == MouseButton.Left )
            {
                SpeedDialVM sdVm = GetCurrentItem<SpeedDialVM>( this.SpeedDialList, new GetPositionDelegate( e.GetPosition ) );

                if ( sdVm != null )
                {
                    if ( sdVm != _clickedItem && _clickedItem != null )
                        SpeedDialListEdit();
                }
            }

            // These run for every button: the drag origin and the clicked item are refreshed each
            // time, and the last selected entry is pushed to the data context.
            _dragStart = e.GetPosition( null );
            _clickedItem = GetSelectedSpeedDial( e.GetPosition );
            SetLastSelectedSpeedDial();
        }

        /// <summary>
        /// Returns the row under the pointer as a SpeedDial, or null when no realised row matches
        /// or the item is not a SpeedDial.
        /// </summary>
        private SpeedDial GetSelectedSpeedDial( GetPositionDelegate getPosition )
        {
            for ( int i = 0; i < SpeedDialList.Items.Count; i++ )
            {
                ListViewItem listViewItem =
                    SpeedDialList.ItemContainerGenerator.ContainerFromIndex( i ) as ListViewItem;
                if ( listViewItem != null )
                {
                    if ( IsMouseOverTarget( listViewItem, getPosition ) )
                    {
                        return SpeedDialList.Items[i] as SpeedDial;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs the visual tree from the given element until it reaches a ListViewItem. When the
        /// root is reached first, it returns null.
        /// </summary>
        private ListViewItem FindAncestor( DependencyObject item )
        {
            DependencyObject result = item;

            while ( result.GetType() != typeof( ListViewItem ) )
            {
                DependencyObject tmp = VisualTreeHelper.GetParent( result );

                if ( tmp == null )
                    break;

                result = tmp;
            }

            return result as ListViewItem;
        }

        private void SpeedDialListMouseMove( object sender, MouseEventArgs e )
        {
            try
            {
                // A drag starts only while the left button is down, no drag is running, the press
                // is inside a row but not on its Border, and the entry's name editor is hidden.
                if ( e.LeftButton == MouseButtonState.Pressed )
                {
                    if ( !_draggingInProgress )
                    {
                        var data = e.OriginalSource as DependencyObject;
                        var listViewItem = FindAncestor( data );
                        if ( listViewItem != null )
                        {
                            if (e.OriginalSource.GetType() != typeof(Border))
                            {
                                var speedDial = (SpeedDialVM)listViewItem.DataContext;

                                if ( speedDial != null )
                                {
                                    if ( speedDial.EditNameVisibility == "Hidden" )
                                    {
                                        // The distance is measured from the point stored at mouse
                                        // down. If the system minimum were 4 and the pointer had
                                        // moved 5 pixels sideways, the drag would start.
                                        Point position = e.GetPosition( null );
                                        Vector diff = this._dragStart - position;

                                        if ( e.LeftButton == MouseButtonState.Pressed )
                                        {
                                            // these values determine whether we've moved far enough before starting a DragDrop action
                                            if ( Math.Abs( diff.X ) > SystemParameters.MinimumHorizontalDragDistance ||
                                                 Math.Abs( diff.Y ) > SystemParameters.MinimumVerticalDragDistance )
                                            {
                                                // DoDragDrop blocks until the drop is done, so the
                                                // flag is cleared only after the whole drag is over.
                                                // The entry is offered as Copy data.
                                                this._draggingInProgress = true;
                                                // initiate the drag-and-drop operation
                                                DragDrop.DoDragDrop( SpeedDialList, speedDial, DragDropEffects.Copy );
                                                this._draggingInProgress = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                // Any failure while starting or running the drag is logged and swallowed, so a
                // broken drag never leaves the mouse handler with an exception.
                Logger.Log( "Drag And Drop Speed Dial: startPoint is lost, or drag and drop exception occured...", Logger.LEVEL.ERROR );
                Logger.Log( ex.Message, Logger.LEVEL.ERROR );
            }
        }

        /// <summary>
        ///     Puts the number of the selected speed dial into the dial box
        /// </summary>
        private void SpeedDialListSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            PopulateCallInfoWithMonitoredPointDetails();
        }

        /// <summary>
        ///     Puts the number of the selected speed dial into the dial box
        /// </summary>
        private void DirectoryListMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            PopulateCallInfoWithMonitoredPointDetails();
        }

        /// <summary>
        /// Pushes the selected entry's number to the dial box. Nothing happens when the selection
        /// is empty or is not a SpeedDial.
        /// </summary>
        private void PopulateCallInfoWithMonitoredPointDetails()
        {
            if ( !( SpeedDialList.SelectedItem is SpeedDial ) )
                return;

            EventManager.PopulateDialBox( ( ( SpeedDial )SpeedDialList.SelectedItem ).Number );
        }

        /// <summary>
        ///     Used to filter the single quote key and to save the name on Enter
        /// </summary>
        private void TxtNameKeyDown( object sender, KeyEventArgs e )
        {
            // Swallowing the key here means the TextBox never gets that character.
            if ( e.Key == Key.Oem7 )
            {
                e.Handled = true;
                return;
            }

            // Keys other than Return just type into the box. Only Return commits the name.
            if ( e.Key != Key.Return )
                return;

            var context = DataContext as ISpeedDials;

            if ( context == null || context.SelectedSpeedDial == null || context.EditedSpeedDial == null )
                return;

            context.EditedSpeedDial.DisplayName = ( (TextBox)sender ).Text;
            SpeedDialListEdit();

            // In the search-all tab, the edit goes out through the shared static event to the tab
            // named by the entry's Title. An entry without a Title is not sent anywhere.
            if ( Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader )
            {
                if ( context.EditedSpeedDial.Title == null ) return;

                SaveChanges( context );

                return;
            }

            e.Handled = false;
            // In normal tabs, the current Name is copied to OldName before saving. The whole tab
            // is then saved through its data context.
            context.EditedSpeedDial.OldName = context.EditedSpeedDial.Name;
            SpeedDialListSave();
        }

        /// <summary>
        ///     Used to filter special keys like #
        /// </summary>
        private void TxtNumberKeyDown( object sender, KeyEventArgs e )
        {
            var context = DataContext as ISpeedDials;
            if ( context == null || context.SelectedSpeedDial == null || context.EditedSpeedDial == null )
                return;

            // Return commits the box's text as the number and closes the editors. In normal tabs
            // it then saves through SpeedDialListSave at the end.
            if ( e.Key == Key.Return )
            {
                context.EditedSpeedDial.Number = ( ( TextBox ) sender ).Text;
                SpeedDialListEdit();

                if ( Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader )
                {
                    if ( context.EditedSpeedDial.Title == null ) return;

                    SaveChanges( context );
                    
                    return;
                }

                e.Handled = false;
            }
            else
            {
                // When KeypadKeyConverter accepts the key, the key is marked handled and does not
                // reach the box. The number is copied on every other key as well, using the text
                // as it was before this key.
                e.Handled = KeypadKeyConverter.IsValid( e.Key );
                context.EditedSpeedDial.Number = ( ( TextBox ) sender ).Text;

                // Even ordinary keystrokes push the edit out at once: to the owning tab in the
                // search-all tab, or to storage through SpeedDialListSave in a normal tab.
                if ( Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader )
                {
                    if ( context.EditedSpeedDial.Title == null ) return;

                    SaveChanges( context );

                    return;
                }

            }
            SpeedDialListSave();
        }

        private void TxtNumberPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked in the preview stage so it never reaches the number box.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves the whole tab through its data context. It does nothing when the DataContext is
        /// not ISpeedDials.
        /// </summary>
        private void SpeedDialListSave()
        {
            var sd = DataContext as ISpeedDials;
            if ( sd == null )
                return;

            sd.SaveSpeedDials();
        }

        #region Sorting SpeedDial list view

        private void header_Click( object sender, RoutedEventArgs e )
        {
            var column = e.OriginalSource as GridViewColumnHeader;
            if ( column != null )
            {
                // The status column is recognised by its header text and is never sorted. The
                // padding header to the right of the last column is ignored too.
                if ( !column.Column.Header.Equals( LanguageService.Current.SpeedDialTabItemColStatus ) )
                {
                    if ( column.Role != GridViewColumnHeaderRole.Padding )
                    {
                        // A newly clicked header always starts Descending, and a repeated click
                        // flips the direction. For example, Name then Name again gives Descending,
                        // then Ascending.
                        ListSortDirection direction = column != _lastHeaderClicked
                                                          ? ListSortDirection.Descending
                                                          : (_lastDirection == ListSortDirection.Ascending)
                                                                ? ListSortDirection.Descending
                                                                : ListSortDirection.Ascending;
                        // The header's Tag holds the name of the property to sort by.
                        var headerClicked = column.Tag as string;
                        Sort( headerClicked, direction );
                        if ( direction == ListSortDirection.Ascending )
                        {
                            column.Column.HeaderTemplate = Resources[ "HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            column.Column.HeaderTemplate = Resources[ "HeaderTemplateArrowDown"] as DataTemplate;
                        }

                        // Only the current sort column keeps an arrow. The previous header's
                        // template is cleared, so at most one arrow shows at a time.
                        if ( _lastHeaderClicked != null && _lastHeaderClicked != column )
                        {
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = column;
                        _lastDirection = direction;
                    }
                }
            }
        }

        #endregion

        #region Change font size and weight

        private void C1TabItemLoaded( object sender, RoutedEventArgs e )
        {
            // Sets the two context menus to the profile's font size and weight when the tab loads.
            // The handlers subscribed here keep them current until C1TabItemUnloaded removes them.
            this.SpeedDialContextMenu.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent_Menus;

            this.SpeedDialContextMenu.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent_Menus;

            this.cmDirect.FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            this.cmDirect.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
        }

        private void EventManager_ChangeFontSizeEvent_Menus( object obj, ChangeFontSizeEventArg args )
        {
            this.SpeedDialContextMenu.FontSize = args.FontSize;
            this.cmDirect.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent_Menus( object obj, ChangeFontWeightEventArg args )
        {
            this.SpeedDialContextMenu.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
            this.cmDirect.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        private void C1TabItemUnloaded( object sender, RoutedEventArgs e )
        {
            // Drops the menu font subscriptions made in C1TabItemLoaded, so a tab taken off screen
            // no longer reacts to font changes.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent_Menus;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent_Menus;
        }
        #endregion

        #region Keyboard functions

        private void SpeedDialList_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            // Reacts only to Ctrl+A, with either Ctrl key. Selecting everything is left to the
            // data context.
            if ( ( !Keyboard.IsKeyDown( Key.LeftCtrl ) && !Keyboard.IsKeyDown( Key.RightCtrl ) ) ||
                 e.Key != Key.A ) return;

            var speedDials = DataContext as ISpeedDials;
            if ( speedDials == null )
                return;

            speedDials.SelectAll();
        }

        #endregion

        #region Inline edit controls

        private void ContextMenu_ContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            SetLastSelectedSpeedDial();
        }

        /// <summary>
        /// Tells whichever data context is present which entry was clicked last. The two type
        /// checks are independent, and nothing happens before the first click on a row.
        /// </summary>
        private void SetLastSelectedSpeedDial()
        {
            if ( this._clickedItem != null )
            {
                SpeedDial sd = _clickedItem;

                var context = this.DataContext as SpeedDialDataContext;
                var searchContext = this.DataContext as SearchAllSpeedDialDataContext;

                if ( context != null && sd != null )
                {
                    context.SetLastSelectedVM( sd );
                }

                if ( searchContext != null && sd != null )
                {
                    searchContext.SetLastSelectedVM( sd );
                }
            }
        }

        #endregion

        #region gridview stuff

        private void AddRemoveColumnsClick( object sender, RoutedEventArgs e )
        {
            // Opens a modal dialog owned by the main window over the layout's speed dial column
            // settings. Changes there reach this grid when the grid update event rebuilds the
            // columns.
            var addRemoveColumnsDialog = new AddRemoveColumnsDialogSpeedDial( new AddRemoveColumnsDialogSpeedDialDataContext( LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo ) ) { Owner = Application.Current.MainWindow };
            addRemoveColumnsDialog.ShowDialog();
        }

        private void GridViewColumns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only column moves are stored. When the user drags a header to a new place, the moved
            // column's id and new index are written to the layout.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                var movedColumn = e.NewItems.Cast<CustomGridViewColumn>().FirstOrDefault();
                LayoutService.Instance.UpdateSpeedDialGridViewColumnsInfo(movedColumn.ColumnId, e.NewStartingIndex);
            }
        }

        /// <summary>
        /// Builds the grid's columns. Each column gets its visibility and display position from
        /// LayoutService. A hidden column is kept in the grid with zero width, while a visible one
        /// has a width of NaN, which lets it size to its content.
        /// </summary>
        private void DefaultCollectionView()
        {
            List<CustomGridViewColumn> viewList = new List<CustomGridViewColumn>();
            // Running default position passed to the layout for each column: 0 for Status, then
            // one more for each column created after it.
            int index = 0;

            string id = "ColumnVisibility";
            // Status uses a fixed width of 75 when visible and is marked as not sortable, so
            // HeaderClick ignores it.
            var statusColumn = new FixedWidthColumn { Header = LanguageService.Current.DirectoryListViewColumnStatus, FixedWidth = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id) ? 75 : 0, IsVisible = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id), CellTemplate = (DataTemplate)this.FindResource("AvailabilityInfo"), IsSortable = false, ColumnId = id , DisplayIndex = LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex(id, LanguageService.Current.DirectoryListViewColumnStatus, index++) };
            viewList.Add(statusColumn);

            // The Exchange column exists only for non-SYTANEX directory services, and the default
            // index of every later column moves with it. With Exchange, Notes defaults to 2 and
            // Name to 3; without it, Notes defaults to 1 and Name to 2.
            if (ProfileConfigurationService.Current.Profile.DirectoryService.GetServiceType() !=
                DirectorySourceTypes.SYTANEX)
            {
                id = "ColumnExchange";
                var exchangeColumn = new CustomGridViewColumn { Header = LanguageService.Current.DirectoryListViewColumnExchange, Width = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id) ? double.NaN : 0, IsVisible = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id), CellTemplate = (DataTemplate)this.FindResource("Exchange"), ColumnId = id, DisplayIndex = LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex(id, LanguageService.Current.DirectoryListViewColumnExchange, index++) };
                viewList.Add(exchangeColumn);
            }

            id = "ColumnNotes";

            var notesColumn = new CustomGridViewColumn { Header = LanguageService.Current.DirectoryListViewColumnNotes, Width = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id) ? double.NaN : 0, IsVisible = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id), CellTemplate = (DataTemplate)this.SpeedDialList.Resources["Notes"], ColumnId = id, DisplayIndex = LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex(id, LanguageService.Current.DirectoryListViewColumnNotes, index++) };
            viewList.Add(notesColumn);

            id = "ColumnName";

            var nameColumn = new CustomGridViewColumn { Header = Properties.Resources.SpeedDialTabItemColName, Width = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id) ? double.NaN : 0, IsVisible = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(id), CellTemplate = (DataTemplate)this.Resources["gvTemplate1"], ColumnId = id, DisplayIndex = LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex(id, Properties.Resources.SpeedDialTabItemColName, index++) };
            viewList.Add(nameColumn);

            // Each string holds a column id, a comma and the header text. The id also serves as
            // the binding path and as the sort property.
            List<string> columns = new List<string>
                                {
                                    "ColumnNumber, "+ Properties.Resources.SpeedDialTabItemColNumber,
                                    "ColumnEmail, "+ Properties.Resources.SpeedDialTabItemColEmail,
                                    "ColumnDepartment, "+ Properties.Resources.SpeedDialTabItemColDepartment,
                                    "ColumnSpeedDialGroup, "+ Properties.Resources.SpeedDialTabItemColSpeedDialGroup
                                };

            foreach (string column in columns)
            {
                // Splitting at the comma gives "ColumnNumber" as the id and the localised text
                // after the comma as the header.
                string columnId = column.Split(',')[0];
                string columnText = column.Split(',')[1];

                var propertyColumn = new CustomGridViewColumn { Header = columnText, DisplayMemberBinding = new Binding(columnId), ColumnId = columnId, Width = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(columnId) ? double.NaN : 0, IsVisible = LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible(columnId), DisplayIndex = LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex(columnId, columnText, index++) };

                viewList.Add(propertyColumn);
            }

            // Columns are added in order of their stored display index, not in the order they were
            // built. The order the user saved is therefore restored.
            foreach (CustomGridViewColumn column in viewList.OrderBy(c => c.DisplayIndex))
            {
                if (this.SpeedDialList.View is GridView)
                {
                    (this.SpeedDialList.View as GridView).Columns.Add(column);
                }
            }

            // Any button click within the tab, column headers included, is routed to HeaderClick,
            // which ignores sources that are not column headers.
            this.AddHandler( ButtonBase.ClickEvent, new RoutedEventHandler( HeaderClick ) );

            (this.SpeedDialList.View as GridView).Columns.CollectionChanged += GridViewColumns_CollectionChanged;

            if (this.SpeedDialList.View is GridView)
            {
                this.SpeedDialList.View = this.SpeedDialList.View as GridView;
            }
        }

        /// <summary>
        /// Sorts by the clicked column's id, using the same toggle rule as header_Click. Exceptions
        /// are logged instead of rethrown.
        /// </summary>
        private void HeaderClick( object sender, RoutedEventArgs e )
        {
            try
            {
                if ( e == null )
                {
                    return;
                }
                // Marking the click handled stops it from being processed again higher up the
                // tree.
                e.Handled = true;
                var column = e.OriginalSource as GridViewColumnHeader;
                if ( column == null )
                    return;
                // Only a FixedWidthColumn can turn sorting off, and here only its IsSortable flag
                // is checked.
                var customGridViewColumn = column.Column as FixedWidthColumn;
                if ( customGridViewColumn != null )
                {
                    if ( !customGridViewColumn.IsSortable )
                    {
                        return;
                    }
                }

                if ( ( column.Column != null ) && ( column.Role != GridViewColumnHeaderRole.Padding ) )
                {
                    ListSortDirection direction = column != _lastHeaderClicked
                                                      ? ListSortDirection.Descending
                                                      : ( _lastDirection == ListSortDirection.Ascending )
                                                            ? ListSortDirection.Descending
                                                            : ListSortDirection.Ascending;
                    var headerClicked = ((CustomGridViewColumn) column.Column).ColumnId;
                    Sort( headerClicked, direction );
                    if ( direction == ListSortDirection.Ascending )
                    {
                        column.Column.HeaderTemplate = Resources[ "HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        column.Column.HeaderTemplate = Resources[ "HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    if ( _lastHeaderClicked != null && _lastHeaderClicked != column )
                    {
                        _lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    _lastHeaderClicked = column;
                    _lastDirection = direction;
                }
            }
            catch ( Exception ex )
            {
                Logger.Log( "HeaderClick exception on speed dial grid columns: " + ex.Message, Logger.LEVEL.ERROR );
            }
        }

        /// <summary>
        /// Only one sort key is ever active. Clearing the descriptions first means a click on Name
        /// replaces an earlier Number sort instead of adding to it.
        /// </summary>
        private void Sort( string sortBy, ListSortDirection direction )
        {
            // Sorts the default view of the current item source, so the item order changes while
            // the underlying collection stays as it is.
            ICollectionView dataView =
                CollectionViewSource.GetDefaultView( this.SpeedDialList.ItemsSource);

            dataView.SortDescriptions.Clear();
            var sort = new SortDescription( sortBy, direction );
            dataView.SortDescriptions.Add( sort );
            dataView.Refresh();
        }

        /// <summary>
        /// Rebuilds the columns from scratch. Clearing first stops columns from being duplicated on
        /// each rebuild.
        /// </summary>
        public void ResetResultsView()
        {
            if ( this.SpeedDialList.View is GridView )
            {
                ( this.SpeedDialList.View as GridView ).Columns.Clear();
                DefaultCollectionView();
            }
        }

        /// <summary>
        /// Raised when the layout or column settings change. The whole grid is rebuilt from the
        /// saved layout.
        /// </summary>
        private void SpeedDialGridUpdateEvent( object sender, DirectoryGridUpdateEventArg directoryGridUpdateEventArg )
        {
            ResetResultsView();
        }
        #endregion

        /// <summary>
        /// Clicking the notes text of an entry opens that number's notes in a window owned by the
        /// main window. It is skipped when such a window is already open.
        /// </summary>
        private void ImgNotesMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            var text = e.OriginalSource as TextBlock;
            if ( text == null ) return;

            var selectedSpeedDialVM = text.DataContext as SpeedDialVM;
            if ( selectedSpeedDialVM == null )
                return;

            if ( Windows.NotesList.IsAlreadyOpened( selectedSpeedDialVM.Number, NotesTypes.SPEEDDIAL))
                return;

            // The window is opened without blocking, so the tab stays usable while the notes are
            // shown.
            var notesListWindow = new Windows.NotesList( selectedSpeedDialVM.Number, NotesTypes.SPEEDDIAL )
                            {
                                Owner = Application.Current.MainWindow
                            };

            notesListWindow.Show();
        }

        /// <summary>
        /// Sends the edited entry to every tab through the shared static event, labelled with the
        /// entry's own Title. Only the tab with a matching Title applies it.
        /// </summary>
        private void SaveChanges( ISpeedDials context )
        {
            if ( UpdateSpeedDialEventHandler != null )
            {
                UpdateSpeedDialEventHandler.Invoke( this, new UpdateSpeedDialEventArg( context.EditedSpeedDial.Title, context.EditedSpeedDial ) );
            }
        }

        /// <summary>
        /// Losing focus commits the name like Return does. The editors are hidden first, and then
        /// the text is stored and routed or saved.
        /// </summary>
        private void TxtNameLostFocus( object sender, RoutedEventArgs e )
        {
            SpeedDialListEdit();
            var context = DataContext as ISpeedDials;

            if ( context == null || context.SelectedSpeedDial == null || context.EditedSpeedDial == null )
                return;

            context.EditedSpeedDial.DisplayName = ( (TextBox)sender ).Text;

            if ( Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader )
            {
                if ( context.EditedSpeedDial.Title == null ) return;

                SaveChanges( context );

                return;
            }
            context.EditedSpeedDial.OldName = context.EditedSpeedDial.Name;
            SpeedDialListSave();
        }

        /// <summary>
        /// Losing focus commits the number from the box. Search-all edits go to the owning tab and
        /// normal tabs save directly.
        /// </summary>
        private void TxtNumberLostFocus( object sender, RoutedEventArgs e )
        {
            SpeedDialListEdit();
            var context = DataContext as ISpeedDials;

            if ( context == null || context.SelectedSpeedDial == null || context.EditedSpeedDial == null )
                return;

            context.EditedSpeedDial.Number = ( (TextBox)sender ).Text;

            if ( Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader )
            {
                if ( context.EditedSpeedDial.Title == null ) return;

                SaveChanges( context );

                return;
            }
            SpeedDialListSave();
        }

        #endregion

        #endregion
    }
}
