// Written from its callers in 045 (ParkingSessionEventFactory).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>A parking session entered this state.</summary>
    public class ValidatingPaidTime : ParkingSessionEvent
    {
        public ValidatingPaidTime()
        {
            Type = EventType.ParkingSessionValidatingPaidTime;
        }
    }
}
