using System;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>One event a unit logged while offline, to be written to the activity log.</summary>
    public class OfflineLogEntry
    {
        public OfflineLogEntry(DateTime timestampUtc, Guid unit, int eventId)
        {
            TimestampUtc = timestampUtc;
            Unit = unit;
            EventId = eventId;
        }

        public DateTime TimestampUtc { get; private set; }

        public Guid Unit { get; private set; }

        public int EventId { get; private set; }

        /// <summary>A zone's state change (armed, active, trouble...) found in the offline log.</summary>
        public class ZoneEvent : OfflineLogEntry
        {
            public ZoneEvent(DateTime timestampUtc, Guid zone, Guid unit, int eventId)
                : base(timestampUtc, unit, eventId)
            {
                Zone = zone;
            }

            public Guid Zone { get; private set; }
        }

        /// <summary>A card presented at a reader while the unit was offline.</summary>
        public class AccessEvent : OfflineLogEntry
        {
            public AccessEvent(DateTime timestampUtc, Guid unit, int eventId, string reader, long cardNumber, bool granted)
                : base(timestampUtc, unit, eventId)
            {
                Reader = reader;
                CardNumber = cardNumber;
                Granted = granted;
            }

            public string Reader { get; private set; }

            public long CardNumber { get; private set; }

            public bool Granted { get; private set; }
        }

        public override string ToString()
        {
            return $"{GetType().Name} {EventId} at {TimestampUtc:o}";
        }
    }
}
