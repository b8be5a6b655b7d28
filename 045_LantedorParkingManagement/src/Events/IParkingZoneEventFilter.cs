using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.Events
{
    /// <summary>
    /// ParkingZoneEvent filter interface.
    /// </summary>
    public interface IParkingZoneEventFilter
    {
        /// <summary>
        /// Gets the reason why the specified event is filtered out.
        /// </summary>
        /// <param name="parkingZoneEvent">The event.</param>
        /// <returns>
        ///   The reason if the specified event is filtered out; otherwise, an empty string.
        /// </returns>
        string GetFilteredOutReason(ParkingZoneEvent parkingZoneEvent);

        /// <summary>
        /// Determines whether the specified event is filtered out.
        /// </summary>
        /// <param name="parkingZoneEvent">The event.</param>
        /// <returns>
        ///   <c>true</c> if the specified event is filtered out; otherwise, <c>false</c>.
        /// </returns>
        bool IsFilteredOut(ParkingZoneEvent parkingZoneEvent);
    }
}
