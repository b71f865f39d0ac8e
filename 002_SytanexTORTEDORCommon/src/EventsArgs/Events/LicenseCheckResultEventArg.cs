using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// Carries the answer of a licence dialog back to the licence check.
    /// </summary>
    public class LicenseCheckResultEventArg : EventArgs
    {
        public bool? DialogResult { get; set; }
    }
}
