// Written from its callers in 045 (ParkingSessionEventFactory).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>The state entered on this trigger (the subtype).</summary>
    public class SessionCompletedByMaxSessionTimeExceeded : SessionCompleted
    {
        public SessionCompletedByMaxSessionTimeExceeded()
        {
            SubType = (int)ParkingSessionEventSubType.MaxSessionTimeExceeded;
        }
    }
}
