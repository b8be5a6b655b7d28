using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.PbpSync
{
    /// <summary>
    /// WCF contract of the pay-by-plate sync service, used as a client channel.
    /// The operations are declared in the Begin/End form that AsyncPattern names (Mono's WCF client
    /// takes no Task-returning operations); MobilePBPServiceExtension gives their Task form.
    /// </summary>
    [ServiceContract]
    public interface IMobilePBPService : IClientChannel
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginPing(AsyncCallback callback, object state);
        bool EndPing(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginIsPermitHitValid(Guid entity, Plate plate, ICollection<Plate> sharedPermitHitPlates, AsyncCallback callback, object state);
        LastChanceLookupResult EndIsPermitHitValid(IAsyncResult result);

        /// <summary>
        /// Batch form of the check; each result is matched to its plate by the plate number it
        /// carries.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginIsPermitHitsValid(ICollection<PermitHit> permitHits, AsyncCallback callback, object state);
        ICollection<IsPermitHitsValidResult> EndIsPermitHitsValid(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginActivateMatching(bool activate, List<Guid> plateContainers, AsyncCallback callback, object state);
        void EndActivateMatching(IAsyncResult result);
    }
}
