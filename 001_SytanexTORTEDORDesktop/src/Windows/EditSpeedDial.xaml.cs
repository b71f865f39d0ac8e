/*
 * Lets the user edit a speed dial entry in a dialog, with every field kept in an
 * EditSpeedDialDataContext that the public properties read and write through. When built from
 * event args, the dialog copies the entry's details into that context, runs a directory search on
 * name, number and email, and shows the last search entry. After that, each key release in the
 * text boxes reruns the search, and clicking or selecting a directory entry in the list hands that
 * entry to the context. Font size and weight follow the profile on load and then track change
 * events until the window closes. OK and Cancel set DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;
using EditSpeedDialEventArgs = EventsArgs.Events.EditSpeedDialEventArgs;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;
using System.Windows.Controls;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for EditSpeedDial.xaml
    /// </summary>
    public partial class EditSpeedDial
    {
        /// <summary>
        /// Built at field initialization, before either constructor body runs, so both constructors
        /// can bind it as DataContext. It is given the configured native string separator.
        /// </summary>
        private readonly EditSpeedDialDataContext _searchDataContext = new EditSpeedDialDataContext(ApplicationConfigurationService.Current.NativeStringSeparator);
        #region Private Fields

        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private readonly EditSpeedDialEventArgs _editSpeedDialEventArgs;

        #endregion

        #region Constructors

        public EditSpeedDial()
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            DataContext = _searchDataContext;
            TxtName.Focus();
        }

        public EditSpeedDial(EditSpeedDialEventArgs editSpeedDialEventArg)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            DataContext = _searchDataContext;
            TxtName.Focus();
            _editSpeedDialEventArgs = editSpeedDialEventArg;

            SpeedDialDisplayName = editSpeedDialEventArg.SpeedDial.DisplayName;
            SpeedDialName = editSpeedDialEventArg.SpeedDial.Name;
            // The cast assumes the speed dial is a MonitoredPoint. Any other type throws
            // InvalidCastException and the window is never built.
            SpeedDialNumber = ((MonitoredPoint)editSpeedDialEventArg.SpeedDial).Number;
            SpeedDialEmail = editSpeedDialEventArg.SpeedDial.Email;
            SpeedDialDepartment = editSpeedDialEventArg.SpeedDial.Department;
            // Runs only after all fields are copied in. DisplayLastSearchEntry must follow Search
            // so it shows the results of this search.
            _searchDataContext.Search(SpeedDialName, SpeedDialNumber, SpeedDialEmail);
            _searchDataContext.DisplayLastSearchEntry();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the args passed to the constructor, or null for a window built without them.
        /// </summary>
        public EditSpeedDialEventArgs EditSpeedDialEventArg
        {
            get { return _editSpeedDialEventArgs; }
        }

        public string SpeedDialEmail
        {
            get { return _searchDataContext.Email; }
            set { _searchDataContext.Email = value; }
        }

        public string SpeedDialDepartment
        {
            get { return _searchDataContext.Department; }
            set { _searchDataContext.Department = value; }
        }

        public string SpeedDialDisplayName
        {
            get { return _searchDataContext.DisplayName; }
            set { _searchDataContext.DisplayName = value; }
        }

        public string SpeedDialName
        {
            get { return _searchDataContext.Name; }
            set { _searchDataContext.Name = value; }
        }

        public string SpeedDialNumber
        {
            get { return _searchDataContext.Number; }
            set { _searchDataContext.Number = value; }
        }

        /// <summary>
        /// Read-only here; only the data context sets the partition.
        /// </summary>
        public Partition SpeedDialPartition
        {
            get { return _searchDataContext.partition; }
        }
        #endregion

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it. The caller then
            // reads the edited values through the properties above.
            DialogResult = true;
        }
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // This subscription and the one below are removed in OnClosed. Without that, the event
            // would keep calling into a closed window.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        private void TxtNameKeyDown(object sender, KeyEventArgs e)
        {
            // Marks Key.Oem7 as handled, so that key is ignored in the name box.
            if (e.Key == Key.Oem7) e.Handled = true;
        }

        private void TxtNumberPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Cancels any typed text that KeypadKeyConverter.IsValid rejects, so it never reaches
            // the number box.
            e.Handled = !KeypadKeyConverter.IsValid(e.Text);
        }

        private void TxtKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, arrow and Tab keys included, using the current text of
            // all three boxes.
            _searchDataContext.Search(TxtName.Text, TxtDirectoryNumber.Text, TxtEmail.Text);
        }

        /// <summary>
        /// Returns on the first loop pass, so the result is the first list item cast to
        /// DirectoryEntity. It is null if the list is empty or that item is not a DirectoryEntity,
        /// and getPosition plays no part.
        /// </summary>
        private DirectoryEntity GetDataFromListBox(GetPositionDelegate getPosition)
        {
            for (int i = 0; i < mylist.Items.Count; i++)
            {
                return mylist.Items[i] as DirectoryEntity;
            }
            return null;
        }

        protected delegate Point GetPositionDelegate(IInputElement element);


        /// <summary>
        /// Passes the newly selected DirectoryEntity to SetDefault. It does nothing for other
        /// senders or item types, and it logs exceptions instead of rethrowing them.
        /// </summary>
        private void mylist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView == null) return;
                var selectedObject = listView.SelectedItem as DirectoryEntity;
                if (selectedObject == null) return;
                _searchDataContext.SetDefault(selectedObject);
            }
            catch (Exception exception)
            {
                Logger.Log("Exception occured while trying to set selected item value.\nReason:" + exception.Message, Logger.LEVEL.ERROR);
            }
        }

        /// <summary>
        /// As a preview handler this runs before the selection changes. It records the clicked
        /// entry even when that entry is already selected, which would not raise SelectionChanged.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lvi = sender as ListViewItem;
            if (lvi != null)
            {
                try
                {
                    var selectedEntry = lvi.Content as DirectoryEntity;
                    if (selectedEntry == null) return;
                    _searchDataContext.SetLastClickedObject(selectedEntry);
                }
                catch (Exception exception)
                {
                    Logger.Log("Exception occured while trying to set selected item value.\nReason:" + exception.Message, Logger.LEVEL.ERROR);
                }
            }
        }

        /// <summary>
        /// Marking Enter handled in the preview phase stops it from reaching any control in the
        /// window.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
    }
}
