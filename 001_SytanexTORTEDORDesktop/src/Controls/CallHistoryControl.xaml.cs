/*
 * Shows the call history in a list bound to the call history service, sorted newest first, and
 * places a call when a history entry is double-clicked with the left button. It takes its font
 * size and weight from the profile configuration when loaded. It then follows live font changes
 * through the event manager until it is unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Services.CallHistory;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    public partial class CallHistoryControl : BaseControl
    {
        public CallHistoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing before adding keeps a single sort rule, since this runs again on every
        /// mouse-cross event.
        /// </summary>
        public void PopulateList()
        {
            CallHistoryList.DataContext = CallHistoryService.GetInstance();
            CallHistoryList.Items.SortDescriptions.Clear();
            // Each item's SortingDate property orders the list descending, so the most recent call
            // sits at the top.
            var sorter = new System.ComponentModel.SortDescription("SortingDate", System.ComponentModel.ListSortDirection.Descending);
            CallHistoryList.Items.SortDescriptions.Add(sorter);
            
        }

        private void CallHistoryControl_OnMouseCross(object sender, MouseEventArgs e)
        {
            PopulateList();
        }

        private void HistoryListBox_OnMouseDoubleCLick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Maps the clicked element to its list item; clicks outside any item yield null and
            // are ignored.
            var item = GetListViewItem(e.OriginalSource as DependencyObject);
            if (item == null)
                return;

            // Item content must be a CallHistory entry, or this cast throws.
            var data = (CallHistory)item.Content;
            // Dial rules rewrite the stored number before it is dialled; no call is made without a
            // selected line or on a silenced line.
            var number = DialRuleService.Current.ApplyDialRules(data.Number);
            var line = EventManager.GetSelectedLine();
            if (line == null)
                return;

            if (!line.IsSilenced)
                EventManager.MakeCall(line.MAC, line.Number, number, line.Partition);
        }

        private void BaseControlLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // The starting values come from the profile, and the handlers keep them in step
            // afterwards.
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

        private void BaseControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops the event manager from referencing and updating this control
            // once it is unloaded.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}
