/*
 * Wraps each Begin/End pair of the service's asynchronous pattern in a Task so callers can await
 * it. Task.Factory.FromAsync calls the Begin method with the given arguments and its own callback,
 * then calls the matching End method once the operation completes. The End method's return value
 * becomes the task's result, and an exception thrown by End faults the task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.PbpSync
{
    /// <summary>
    /// The Task form of IMobilePBPService's operations, as PbpSyncProxy calls them.
    /// </summary>
    public static class MobilePBPServiceExtension
    {
        public static Task<bool> PingAsync(this IMobilePBPService service)
        {
            return Task<bool>.Factory.FromAsync(service.BeginPing, service.EndPing, null);
        }

        public static Task<LastChanceLookupResult> IsPermitHitValidAsync(this IMobilePBPService service, Guid entity, Plate plate, ICollection<Plate> sharedPermitHitPlates)
        {
            // Up to three operation arguments pass through FromAsync; the trailing null is the
            // unused state object.
            return Task<LastChanceLookupResult>.Factory.FromAsync(service.BeginIsPermitHitValid, service.EndIsPermitHitValid, entity, plate, sharedPermitHitPlates, null);
        }

        public static Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(this IMobilePBPService service, ICollection<PermitHit> permitHits)
        {
            return Task<ICollection<IsPermitHitsValidResult>>.Factory.FromAsync(service.BeginIsPermitHitsValid, service.EndIsPermitHitsValid, permitHits, null);
        }

        public static Task ActivateMatchingAsync(this IMobilePBPService service, bool activate, List<Guid> plateContainers)
        {
            // EndActivateMatching returns nothing, so the non-generic factory gives a plain Task
            // that completes when it returns.
            return Task.Factory.FromAsync(service.BeginActivateMatching, service.EndActivateMatching, activate, plateContainers, null);
        }
    }
}
