/*
 * Carries a line label to the label window and back, with DialogResult.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class LineLabelWindowEventArg : EventArgs
    {
        public string LineLabel { get; set; }

        public bool DialogResult { get; set; }
    }
}
