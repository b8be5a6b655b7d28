// Stand-in for the EventSource redistributable (Microsoft.Diagnostics.Tracing), written from 037's
// callers: the base class and the attributes of an event source. The framework's own EventSource
// does the work (events numbered in the order they are declared when it does not read these
// attributes).
using System;

namespace Microsoft.Diagnostics.Tracing
{
    /// <summary>An event source: its events are written through the framework's event source.</summary>
    public abstract class EventSource : System.Diagnostics.Tracing.EventSource
    {
    }

    /// <summary>Names the event source and gives its Guid.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EventSourceAttribute : Attribute
    {
        public string Name { get; set; }

        public string Guid { get; set; }
    }

    /// <summary>Numbers an event of the source and gives its message format.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EventAttribute : Attribute
    {
        public EventAttribute(int eventId)
        {
            EventId = eventId;
        }

        public int EventId { get; private set; }

        public string Message { get; set; }
    }
}
