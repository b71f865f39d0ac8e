using System;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The number and type whose notes list is asked for.
    /// </summary>
    public class NotesListPopWindowEventArg : EventArgs
    {
        public string Number { get; set; }

        public NotesTypes NotesType { get; set; }
    }
}
