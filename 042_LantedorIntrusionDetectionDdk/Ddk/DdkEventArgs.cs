using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Base of the events a panel queues and raises from its processing thread.</summary>
    public class DdkEventArgs : EventArgs
    {
        /// <summary>The identifier of the panel that raised it (class guid and unique id).</summary>
        public string IntrusionUnitIdentifier { get; set; }

        /// <summary>The unique id of the entity the event is about.</summary>
        public string UniqueId { get; set; }

        public DateTime Timestamp { get; set; }

        public EventTypes EventTypes { get; set; }
    }
}
