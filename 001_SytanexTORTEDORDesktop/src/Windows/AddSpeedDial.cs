/*
 * Provides a dialog for entering a speed dial's name, number, department and partition, backed by
 * one AddSpeedDialDataContext that the XAML binds to. Each key release reruns the context's search
 * with all three text boxes. Clicking or selecting a directory entry in the result list passes
 * that entity to the context, which fills in the fields. The caller reads the Speed Dial
 * properties after ShowDialog returns true. Profile font size and weight are applied on load and
 * tracked through shared events until the window closes.
 */
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Services.Config;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Sytanex.Logging;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for AddSpeedDial.xaml
    /// </summary>
    public partial class AddSpeedDial
    {
        /// <summary>
        /// Created during field initialisation with the configured separator, so it exists before
        /// InitializeComponent and before the DataContext assignment.
        /// </summary>
        private readonly AddSpeedDialDataContext addSpeedDialDataContext = new AddSpeedDialDataContext(ApplicationConfigurationService.Current.NativeStringSeparator);
        public AddSpeedDial()
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            DataContext = addSpeedDialDataContext;
            TxtName.Focus();
        }

        /// <summary>
        /// These getters read the context directly, so they still return the entered values after
        /// the dialog has closed.
        /// </summary>
        public string SpeedDialName
        {
            get
            {
                return addSpeedDialDataContext.Name;
            }
        }

        public string SpeedDialEmail
        {
            get
            {
                return addSpeedDialDataContext.Email;
            }
        }

        public string SpeedDialDepartment
        {
            get
            {
                return addSpeedDialDataContext.Department;
            }
        }

        public string SpeedDialNumber
        {
            get
            {
                return addSpeedDialDataContext.Number;
            }
        }

        public Partition SpeedDialPartition
        {
            get { return addSpeedDialDataContext.partition;}
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and becomes the return value of ShowDialog;
            // cancel returns false.
            DialogResult = true;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The current profile values are applied before subscribing, so the window starts
            // correct and then follows later changes.
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont
                ? FontWeights.Bold
                : FontWeights.Normal;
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
            // The OEM quotes key is swallowed, so its character is not typed into the name box.
            if (e.Key == Key.OemQuotes)
            {
                e.Handled = true;
            }
        }

        private void TxtNumberPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that KeypadKeyConverter rejects is marked handled, which keeps it out of the
            // number box.
            e.Handled = !KeypadKeyConverter.IsValid(e.Text);
        }

        private void TxtKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release in any of the bound boxes, passing the current text of all
            // three at once.
            addSpeedDialDataContext.Search(TxtName.Text, TxtNumber.Text, TxtDepartment.Text);
        }

        protected delegate Point GetPositionDelegate(IInputElement element);

        /// <summary>
        /// A cleared selection or a non-DirectoryEntity item does nothing. Exceptions are logged as
        /// warnings with their message only.
        /// </summary>
        private void mylist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var boundTo = sender as ListView;
                if (boundTo == null) return;

                var item = boundTo.SelectedItem as DirectoryEntity;
                if (item == null)
                {
                    return;
                }
                addSpeedDialDataContext.SetDefault(item);
            }
            catch (Exception ex)
            {
                Logger.Log("ERROR: " + ex.Message, Logger.LEVEL.WARNING);
            }
        }

        /// <summary>
        /// This preview handler tunnels before the item's own mouse handling, so the clicked entity
        /// is recorded even when the selection does not change.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                try
                {
                    var itemSource = item.Content as DirectoryEntity;
                    if (itemSource == null)
                    {
                        return;
                    }
                    addSpeedDialDataContext.SetLastClickedObject(itemSource);
                }
                catch (Exception ex)
                {
                    Logger.Log("ERROR: " + ex.Message, Logger.LEVEL.WARNING);
                }
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Enter handled at the window's preview stage stops it from reaching the child
            // controls' key handlers.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
    }
}
