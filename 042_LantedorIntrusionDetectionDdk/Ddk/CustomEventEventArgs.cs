using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A panel raised one of its custom events.</summary>
    public class CustomEventEventArgs : DdkEventArgs
    {
        public Guid EventId { get; set; }

        /// <summary>The panel or the area the event is about; null when none matched.</summary>
        public object SourceEntity { get; set; }
    }
}
