using System;

namespace Nokia.Maps
{
    /// <summary>
    /// Carries one value with an event: the new mode, zoom level or center of a Map, or the name
    /// of a changed Configuration setting.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
