using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    /// <remarks>
    /// IPbpSyncProxy inherits IDisposable so EventAggregator can stop listening on CCLPR_SHUTTINGDOWN event when unloading the proxy.
    /// </remarks>
    public interface IPbpSyncProxy : IDisposable
    {
        /// <summary>
        /// Raised when the channel faults; a faulted proxy has to be recreated, since it cannot be
        /// reopened.
        /// </summary>
        event EventHandler Faulted;

        bool IsFaulted { get; }

        Task<bool> OpenAsync();

        Task<bool> PingAsync();

        /// <summary>
        /// Single-plate check; unlike the service contract, it sends no shared plates.
        /// </summary>
        Task<LastChanceLookupResult> IsPermitHitValidAsync(Guid entity, Plate plate);

        /// <summary>
        /// To get results per plate, child class use result.LicensePlateNo.
        /// </summary>
        Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(ICollection<PermitHit> permitHits);

        Task ActivateMatchingAsync(bool activate, List<Guid> plateContainers);
    }
}
