using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// A number dialled from a speed dial, for the main window's dial box.
    /// </summary>
    public class UpdateDialBoxEventArg : EventArgs
    {
        public string Number { get; set; }
    }
}
