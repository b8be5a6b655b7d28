using System;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.Events
{
    /// <summary>
    /// Drops parking zone events that are not marked real time or are older than five minutes.
    /// </summary>
    public class RealTimeEventFilter : IParkingZoneEventFilter
    {
        private static readonly TimeSpan RealTimeCutoff = TimeSpan.FromMinutes(5);

        /// <inheritdoc />
        /// <summary>
        /// Gets the reason why the specified event is filtered out.
        /// </summary>
        /// <param name="parkingZoneEvent">The event.</param>
        /// <returns>
        ///   The reason if the specified event is filtered out; otherwise, an empty string.
        /// </returns>
        public string GetFilteredOutReason(ParkingZoneEvent parkingZoneEvent)
        {
            // A null event yields an empty reason, so IsFilteredOut returns false for it.
            if (parkingZoneEvent == null)
            {
                return string.Empty;
            }

            if (!parkingZoneEvent.IsRealTime)
            {
                return $"Skipping event since not marked as real time: {parkingZoneEvent}";
            }

            // Compared against UTC now, so Timestamp must be UTC. Example: an event stamped 6
            // minutes ago exceeds the 5 minute cutoff and is skipped; one at exactly 5 minutes
            // passes.
            if (DateTime.UtcNow - parkingZoneEvent.Timestamp > RealTimeCutoff)
            {
                return $"Skipping event since past real time cutoff of {RealTimeCutoff}: {parkingZoneEvent}";
            }

            return string.Empty;
        }

        /// <inheritdoc />
        /// <summary>
        /// Determines whether the specified event is filtered out.
        /// </summary>
        /// <param name="parkingZoneEvent">The event.</param>
        /// <returns>
        ///   <c>true</c> if the specified event is filtered out; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFilteredOut(ParkingZoneEvent parkingZoneEvent)
        {
            // Any non-empty reason means filtered out, so every new filter condition must return
            // non-empty text.
            return !string.IsNullOrEmpty(GetFilteredOutReason(parkingZoneEvent));
        }
    }
}
