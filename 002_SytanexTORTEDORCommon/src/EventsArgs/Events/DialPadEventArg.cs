using System;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Asks the window to show a dial pad; the window writes the operator's answer back.
    /// </summary>
    public class DialPadEventArg : EventArgs
    {
        public DialPadEventArg(DialPadButtonStates actionName, DialPadTitles title, string number)
        {
            ActionName = actionName;
            Title = title;
            Number = number;
        }

        public DialPadButtonStates ActionName { get; }

        public DialPadTitles Title { get; }

        /// <summary>
        /// A pad that only shows (modeless, nothing written back).
        /// </summary>
        public bool IsVoid { get; set; }

        /// <summary>
        /// OK stays disabled until the consulted party answers.
        /// </summary>
        public bool IsLocked { get; set; }

        public string Number { get; set; }

        public bool DialogResult { get; set; }

        /// <summary>
        /// The consult call whose answer unlocked OK.
        /// </summary>
        public string OutboundCallID { get; set; }
    }
}
