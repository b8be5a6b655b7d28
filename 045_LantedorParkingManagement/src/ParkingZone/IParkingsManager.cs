using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Models;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.ParkingZone
{
    /// <summary>
    /// The aggregation of multiple parking operators, as each parking zone has only one IParkingOperator, but the plugin
    /// has access to the list of all it's parking zones. This enables an easier API for the main class to access parking zones.
    /// </summary>
    public interface IParkingsManager : IDisposable
    {
        /// <summary>
        /// Returns one statistic per managed zone.
        /// </summary>
        IEnumerable<ParkingStatistic> GetParkingsStatistics();

        /// <summary>
        /// Hands the read to the operator of the zone it belongs to.
        /// </summary>
        Task DispatchReadAsync(LprReadEvent lprReadEvent);

        IEnumerable<IParkingOperator> ParkingOperators { get; }

        /// <summary>
        /// Must finish before reads are dispatched, so every zone has its operator.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// The zone id picks one operator; the other zones are left as they are.
        /// </summary>
        Task ResetInventoryAsync(Guid parkingZoneId);

        Task EnforceViolationsAsync(Guid parkingZoneId, ICollection<Guid> sessionIds);
    }
}
