using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingSessions.Rule
{
    /// <summary>
    /// A full-time service, running only while the plugin runs, which monitors all parking zone's rules
    /// and tracks which plate is authorized per parking zone.
    /// </summary>
    public interface IParkingRuleMatcher : IDisposable
    {
        /// <summary>
        /// Returns the rule that authorizes this plate in the zone, or null when none applies.
        /// </summary>
        IBOParkingZoneRule Match(Guid parkingZoneId, string plateNumber);
    }
}
