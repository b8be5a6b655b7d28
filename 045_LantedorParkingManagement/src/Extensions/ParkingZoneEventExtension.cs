/*
 * Maps a parking-zone event into a database Event row, setting only zone, type and time fields and
 * no session, read, expiration or rule values.
 */
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.Synergis.Routables.Events;
using Event = Lantedor.ParkingManagement.Database.Domain.Model.Event;

namespace Lantedor.ParkingManagement.Extensions
{
    public static class ParkingZoneEventExtension
    {
        public static Event ToDbEvent(this ParkingZoneEvent parkingZoneEvent)
        {
            // SourceTimeZone must be non-null because its Id is read unconditionally.
            return new Event
            {
                ZoneId = parkingZoneEvent.ParkingZoneId,
                EventType = (int) parkingZoneEvent.Type,
                EventSubType = parkingZoneEvent.SubType,
                TimestampUtc = parkingZoneEvent.Timestamp,
                TimeZoneId = parkingZoneEvent.SourceTimeZone.Id,
                Timestamp = parkingZoneEvent.TimestampLocal
            };
        }
    }
}
