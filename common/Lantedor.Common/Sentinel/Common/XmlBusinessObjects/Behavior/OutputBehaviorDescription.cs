using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior
{
    /// <summary>What an output behavior does, by name: its kind and timing.</summary>
    public class OutputBehaviorDescription
    {
        public string Name { get; set; }
        /// <summary>On, Off, Pulse or Periodic.</summary>
        public string Type { get; set; }
        public TimeSpan PulseDuration { get; set; }
        public TimeSpan OnDuration { get; set; }
        public TimeSpan OffDuration { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
