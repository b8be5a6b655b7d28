/*
 * Flattens a routed parking-session event into a database Event row. It keeps the UTC timestamp,
 * the local timestamp and the source time zone identifier together, so the local time can be
 * interpreted later.
 */
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.Synergis.Routables.Events;
using Event = Lantedor.ParkingManagement.Database.Domain.Model.Event;

namespace Lantedor.ParkingManagement.Extensions
{
    /// <summary>
    /// internal extension for ParkingSessionEvent
    /// </summary>
    public static class ParkingSessionEventExtension
    {
        /// <summary>
        /// Convert ParkingSessionEvent to Database Event
        /// </summary>
        /// <param name="parkingSessionEvent">ParkingSessionEvent</param>
        /// <returns>Event</returns>
        public static Event ToDbEvent(this ParkingSessionEvent parkingSessionEvent)
        {
            // The type is stored as its integer enum value, so renumbering the enum would make
            // existing rows refer to other types; SourceTimeZone is read unconditionally and must
            // not be null.
            return new Event
            {
                SessionId = parkingSessionEvent.SessionId,
                ZoneId = parkingSessionEvent.ParkingZoneId,
                EventType = (int) parkingSessionEvent.Type,
                EventSubType = parkingSessionEvent.SubType,
                AttributesXml = parkingSessionEvent.AttributesXml,
                InternalReadId = parkingSessionEvent.InternalReadId,
                TimestampUtc = parkingSessionEvent.Timestamp,
                TimeZoneId = parkingSessionEvent.SourceTimeZone.Id,
                Timestamp = parkingSessionEvent.TimestampLocal,
                ExpirationUtc = parkingSessionEvent.ExpirationTimestamp,
                ReadTimestampUtc = parkingSessionEvent.ReadTimestamp,
                RuleId = parkingSessionEvent.ParkingZoneRuleId
            };
        }
    }
}
