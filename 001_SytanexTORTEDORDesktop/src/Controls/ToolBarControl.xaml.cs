/*
 * Keeps the call buttons' enabled state current and turns each click into a call command. The
 * constructor subscribes UpdateButtons to the shared toolbar event, to the direct call collection
 * and to the parked calls. CallsChanged also subscribes to each call's State as calls arrive.
 * Clicks that need a destination open the dial pad through AskNumber and pass the typed number
 * through the current dial rules. The command then goes to CUCMCommandManager or EventManager.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Sytanex.TORTEDOR.Collections.Calls;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// The main window's call buttons. Each acts on the selected call that is in the state it
    /// needs, else on the first such call; a button is enabled while there is one and the console
    /// is ready. The buttons are looked at again on UpdateToolbarEvent and as the calls change.
    /// </summary>
    public partial class ToolBarControl : BaseControl
    {
        /// <summary>
        /// This is the control's own parked-call context; Revert reads only its count and
        /// IsSelected flags.
        /// </summary>
        private readonly ParkedCallDataContext _parkedCalls = new ParkedCallDataContext();
        private bool _isControlReady;

        public ToolBarControl()
        {
            InitializeComponent();
            // BeginInvoke queues UpdateButtons on this control's dispatcher, so the event can be
            // raised from any thread and the buttons are still changed on the UI thread.
            EventManager.UpdateToolbarEvent += (sender, e) => Dispatcher.BeginInvoke(new Action(UpdateButtons));
            EventManager.GetDirectCallCollection().CollectionChanged += CallsChanged;
            ((INotifyCollectionChanged)_parkedCalls).CollectionChanged += (sender, e) => UpdateButtons();
            // Sets the starting state; with IsControlReady still false, every button ends up
            // disabled.
            UpdateButtons();
        }

        /// <summary>
        /// Set once the console is connected and monitors its lines; every button is disabled
        /// while it is not.
        /// </summary>
        public bool IsControlReady
        {
            get { return _isControlReady; }
            set
            {
                // Each set re-runs UpdateButtons at once, so going ready or not ready shows
                // without waiting for a call event.
                _isControlReady = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// The handler is attached to calls as they are added and detached as they leave, so a
        /// removed call stops triggering updates.
        /// </summary>
        private void CallsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DirectCallVM call in e.NewItems)
                    call.PropertyChanged += CallPropertyChanged;
            }
            if (e.OldItems != null)
            {
                foreach (DirectCallVM call in e.OldItems)
                    call.PropertyChanged -= CallPropertyChanged;
            }
            UpdateButtons();
        }

        private void CallPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Call.State))
                UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Example: console ready, call A Active, call B Ringing, nothing parked. Answer,
            // Hangup, Hold, Transfer, Consult transfer, Conference, Park and Join are enabled.
            // Resume stays off because no call is OnHold, and Revert stays off because nothing is
            // parked.
            ButtonAnswer.IsEnabled = IsControlReady && Target(CallStates.Ringing) != null;
            ButtonHangup.IsEnabled = IsControlReady && EventManager.GetDirectCallCollection().Count > 0;
            ButtonHold.IsEnabled = IsControlReady && Target(CallStates.Active) != null;
            ButtonResume.IsEnabled = IsControlReady && Target(CallStates.OnHold) != null;
            // Transfer, consult transfer, conference and park all need an active call, the same
            // condition as Hold.
            ButtonTransfer.IsEnabled = ButtonHold.IsEnabled;
            ButtonConsultTransfer.IsEnabled = ButtonHold.IsEnabled;
            ButtonConference.IsEnabled = ButtonHold.IsEnabled;
            ButtonPark.IsEnabled = ButtonHold.IsEnabled;
            ButtonJoin.IsEnabled = IsControlReady && EventManager.GetDirectCallCollection().Count > 1;
            ButtonRevert.IsEnabled = IsControlReady && _parkedCalls.Count > 0;
        }

        /// <summary>
        /// The selected call in the state, else the first call in it; null when there is none.
        /// </summary>
        private static DirectCallVM Target(CallStates state)
        {
            // Example: selected call B is OnHold and the collection holds A Active and B OnHold.
            // Target(Active) finds no selected match and gives A; Target(OnHold) gives B.
            return EventManager.GetSelectedDirectCalls().FirstOrDefault(c => c.State == state)
                ?? EventManager.GetDirectCallCollection().FirstOrDefault(c => c.State == state);
        }

        /// <summary>
        /// Asks for the number to transfer or conference to; null when the operator cancels.
        /// </summary>
        private string AskNumber(DialPadButtonStates action, DialPadTitles title)
        {
            // The handler fills Number and DialogResult on this same object, which is read after
            // Invoke returns; a cancelled dial pad gives null.
            var arg = new DialPadEventArg(action, title, null);
            EventManager.DialPadWindow?.Invoke(this, arg);
            return arg.DialogResult ? arg.Number : null;
        }

        private void ButtonAnswerClick(object sender, RoutedEventArgs e)
        {
            Target(CallStates.Ringing)?.AnswerCall();
        }

        private void ButtonHangupClick(object sender, RoutedEventArgs e)
        {
            // Hangup needs no particular state: it takes the first selected call, else the first
            // call of any state.
            var call = EventManager.GetSelectedDirectCalls().FirstOrDefault() ?? EventManager.GetDirectCallCollection().FirstOrDefault();
            if (call != null)
                CUCMCommandManager.EndCall(call.Line.MAC, call.Line.Number, call.Number, call.ID, call.Partition);
        }

        private void ButtonHoldClick(object sender, RoutedEventArgs e)
        {
            Target(CallStates.Active)?.HoldUnholdCall();
        }

        private void ButtonResumeClick(object sender, RoutedEventArgs e)
        {
            Target(CallStates.OnHold)?.HoldUnholdCall();
        }

        private void ButtonTransferClick(object sender, RoutedEventArgs e)
        {
            var call = Target(CallStates.Active);
            // With no active call the dial pad is not opened. A null or empty number, from no call
            // or a cancel or an empty entry, ends the click.
            var number = call == null ? null : AskNumber(DialPadButtonStates.DialTransferCall, DialPadTitles.Transfer);
            if (!string.IsNullOrEmpty(number))
                CUCMCommandManager.TransferCall(call.Line.MAC, call.Line.Number, call.Number, DialRuleService.Current.ApplyDialRules(number), call.ID, call.Line.Partition);
        }

        private void ButtonConsultTransferClick(object sender, RoutedEventArgs e)
        {
            var call = Target(CallStates.Active);
            var number = call == null ? null : AskNumber(DialPadButtonStates.DialConsultCall, DialPadTitles.DestinationNumber);
            if (!string.IsNullOrEmpty(number))
                EventManager.ConsultTransfer(call, DialRuleService.Current.ApplyDialRules(number), true);
        }

        private void ButtonConferenceClick(object sender, RoutedEventArgs e)
        {
            var call = Target(CallStates.Active);
            var number = call == null ? null : AskNumber(DialPadButtonStates.DialConferenceCall, DialPadTitles.Conference);
            if (!string.IsNullOrEmpty(number))
                EventManager.Conference(call, DialRuleService.Current.ApplyDialRules(number), true);
        }

        private void ButtonJoinClick(object sender, RoutedEventArgs e)
        {
            var calls = EventManager.GetSelectedDirectCalls().ToList();
            // Fewer than two selected calls cannot be joined, so all calls are taken instead.
            // Example: one call selected among A, B and C gives JoinCalls(A, [A, B, C]); the first
            // call is also in the list passed.
            if (calls.Count < 2)
                calls = EventManager.GetDirectCallCollection().ToList();
            if (calls.Count > 1)
                EventManager.JoinCalls(calls[0], calls.Cast<Call>().ToList());
        }

        private void ButtonParkClick(object sender, RoutedEventArgs e)
        {
            var call = Target(CallStates.Active);
            if (call != null)
                EventManager.ParkCall(call);
        }

        private void ButtonRevertClick(object sender, RoutedEventArgs e)
        {
            // A parked call marked IsSelected is reverted first, else the first parked call.
            var call = _parkedCalls.FirstOrDefault(c => c.IsSelected) ?? _parkedCalls.FirstOrDefault();
            if (call != null)
                EventManager.RevertCall(call);
        }
    }
}
