using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A number for the main window's dial box.
    /// </summary>
    public class PopulateDialBoxEventArg : EventArgs
    {
        public string Number { get; set; }
    }
}
