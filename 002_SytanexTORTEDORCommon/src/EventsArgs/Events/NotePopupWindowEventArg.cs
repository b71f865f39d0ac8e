using System;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The number and type whose note window is asked for.
    /// </summary>
    public class NotePopupWindowEventArg : EventArgs
    {
        public string Number { get; set; }

        public NotesTypes NotesType { get; set; }
    }
}
