// Written from its callers in 045 (events of a parking zone, stored and raised on the event bus).
using System;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Something that happened in a parking zone, at <see cref="Event.Timestamp"/> (UTC).</summary>
    public class ParkingZoneEvent : Event
    {
        /// <summary>The id of the stored event, once stored.</summary>
        public Guid Id { get; set; }

        public Guid ParkingZoneId
        {
            get => SourceEntity;
            set => SourceEntity = value;
        }

        public TimeZoneInfo SourceTimeZone { get; set; }

        public DateTime TimestampLocal { get; set; }

        /// <summary>False for events rebuilt from the past (a restored session), which are not raised again.</summary>
        public bool IsRealTime { get; set; } = true;
    }
}
