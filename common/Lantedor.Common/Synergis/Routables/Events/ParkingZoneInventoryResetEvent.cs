// Written from its callers in 045.
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>The vehicles counted in a parking zone were cleared by an operator.</summary>
    public class ParkingZoneInventoryResetEvent : ParkingZoneEvent
    {
        public ParkingZoneInventoryResetEvent()
        {
            Type = Common.Enumerations.EventType.ParkingZoneInventoryReset;
        }
    }
}
