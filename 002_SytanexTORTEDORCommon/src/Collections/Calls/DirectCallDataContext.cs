using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;

namespace Sytanex.TORTEDOR.Collections.Calls
{
    /// <summary>
    /// The calls list: the calls on the monitored lines, as the JTAPI helper reports them.
    /// </summary>
    public class DirectCallDataContext : ReadOnlyObservableCollection<DirectCallVM>
    {
        public DirectCallDataContext()
            : base(EventManager.GetDirectCallCollection())
        {
            KeypadCommand = new RelayCommand(ShowKeypad);
        }

        /// <summary>
        /// The main window shows a dial pad for what is raised here: the keypad whose keys are sent
        /// as tones to the selected call.
        /// </summary>
        public static event EventHandler<DialPadEventArg> DialPadWindow;

        public ICommand KeypadCommand { get; }

        private void ShowKeypad()
        {
            if (EventManager.GetSelectedDirectCalls().Any())
                DialPadWindow?.Invoke(this, new DialPadEventArg(DialPadButtonStates.Inactive, DialPadTitles.Conference, null) { IsVoid = true });
        }
    }
}
