/*
 * Event data wrapping one value of any type; Value is fixed at construction.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class GenericEventArg<T> : EventArgs
    {
        public GenericEventArg(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
