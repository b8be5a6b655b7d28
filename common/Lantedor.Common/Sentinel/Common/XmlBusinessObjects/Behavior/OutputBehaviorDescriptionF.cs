/*
 * Turns a stored XmlOutputBehavior into an OutputBehaviorDescription, copying its type and
 * converting each millisecond count into a TimeSpan; a null input gives null rather than a
 * description.
 */
using System;
using Lantedor.Sentinel.Common.XmlBusinessObjects.OutputBehavior;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior
{
    /// <summary>Makes output behavior descriptions.</summary>
    public static class OutputBehaviorDescriptionF
    {
        /// <summary>The description of the stored behavior; null when there is none.</summary>
        public static OutputBehaviorDescription FromXml(string name, XmlOutputBehavior xml)
        {
            if (xml == null) return null;
            // Each field is read as milliseconds, so a PulseDurationMs of 1500 becomes a
            // 1.5-second PulseDuration.
            return new OutputBehaviorDescription
            {
                Name = name,
                Type = xml.Type,
                PulseDuration = TimeSpan.FromMilliseconds(xml.PulseDurationMs),
                OnDuration = TimeSpan.FromMilliseconds(xml.OnDurationMs),
                OffDuration = TimeSpan.FromMilliseconds(xml.OffDurationMs),
                Duration = TimeSpan.FromMilliseconds(xml.DurationMs),
            };
        }
    }
}
