/*
 * Copies the identifiers, plate, timestamps and thumbnails of an LPR read event into a new Vehicle
 * model.
 */
using Lantedor.ParkingManagement.Models;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.Extensions
{
    /// <summary>
    /// internal extension for LprReadEvent
    /// </summary>
    public static class LprReadEventExtension
    {
        /// <summary>
        /// Convert LprReadEvent to Vehicle
        /// </summary>
        /// <param name="lprReadEvent">LprReadEvent</param>
        /// <returns>Vehicle</returns>
        public static Vehicle ToVehicle(this LprReadEvent lprReadEvent)
        {
            // Plate is dereferenced directly, so the event must carry one; thumbnails are copied
            // as they are, whereas the ReadsRow conversion substitutes empty arrays for missing
            // images.
            return new Vehicle
            {
                Id = lprReadEvent.Id,
                InternalId = lprReadEvent.InternalId,
                DeviceId = lprReadEvent.DeviceId,
                UnitId = lprReadEvent.UnitId,
                PlateNumber = lprReadEvent.Plate.Value,
                PlateState = lprReadEvent.Plate.State,
                TimestampUtc = lprReadEvent.Timestamp,
                ImportedTimestampUtc = lprReadEvent.TimestampUtcImported,
                LprThumbnailImage = lprReadEvent.LprThumbnailImage,
                ContextThumbnailImage = lprReadEvent.ContextThumbnailImage
            };
        }
    }
}
