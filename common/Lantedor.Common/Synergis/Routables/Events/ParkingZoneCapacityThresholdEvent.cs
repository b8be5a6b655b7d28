// Written from its callers in 045.
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>The vehicles in a parking zone reached its capacity threshold.</summary>
    public class ParkingZoneCapacityThresholdEvent : ParkingZoneEvent
    {
        public ParkingZoneCapacityThresholdEvent()
        {
            Type = Common.Enumerations.EventType.ParkingZoneCapacityThresholdReached;
        }

        public int Vehicles { get; set; }
        public int Capacity { get; set; }
        /// <summary>Percent of the capacity.</summary>
        public int CapacityThreshold { get; set; }
    }
}
