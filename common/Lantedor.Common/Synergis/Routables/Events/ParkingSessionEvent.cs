// Written from its callers in 045 (the events of a vehicle's parking session).
using System;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>A parking session entered a state; the read that led there is named in it.</summary>
    public class ParkingSessionEvent : ParkingZoneEvent
    {
        public Guid SessionId { get; set; }
        public Guid ParkingZoneRuleId { get; set; }
        public Guid ReadId { get; set; }
        public long InternalReadId { get; set; }
        public Guid DeviceId { get; set; }
        public DateTime ReadTimestamp { get; set; }
        public string PlateNumber { get; set; }
        public string PlateState { get; set; }
        public DateTime? ExpirationTimestamp { get; set; }
        public string AttributesXml { get; set; }
    }
}
