/*
 * Event data carrying one SearchBehaviorEnum value, settable by either side.
 */
using System;
using Sytanex.TORTEDOR.Models.States.SearchBehavior;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class SearchBehaviorEventArgs : EventArgs
    {
        public SearchBehaviorEnum SearchBehavior { get; set; }
    }
}
