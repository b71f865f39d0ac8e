using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// The helper's JTAPI provider is in service on the call manager at InServiceCMIP.
    /// </summary>
    public class JavaProviderInServiceEventArg : EventArgs
    {
        public string InServiceCMIP { get; set; }
    }
}
