using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.PbpSync
{
    /// <summary>
    /// WCF contract of the pay-by-plate sync service, used as a client channel.
    /// </summary>
    [ServiceContract]
    public interface IMobilePBPService : IClientChannel
    {
        [OperationContract(AsyncPattern = true)]
        Task<bool> PingAsync();

        [OperationContract(AsyncPattern = true)]
        Task<LastChanceLookupResult> IsPermitHitValidAsync(Guid entity, Plate plate, ICollection<Plate> sharedPermitHitPlates);

        /// <summary>
        /// Batch form of the check; each result is matched to its plate by the plate number it
        /// carries.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(ICollection<PermitHit> permitHits);

        [OperationContract(AsyncPattern = true)]
        Task ActivateMatchingAsync(bool activate, List<Guid> plateContainers);
    }
}
