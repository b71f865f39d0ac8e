using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// What is wrong with the field mappings.
    /// </summary>
    public class FieldMappingsCheckEventArg : EventArgs
    {
        public string Message { get; set; }
    }
}
