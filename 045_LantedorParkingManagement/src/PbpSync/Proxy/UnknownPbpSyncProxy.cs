using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    /// <summary>
    /// A proxy that behaves as if we are connected (synced) with anti backpassing lists.
    /// This implementation is used when we have no information about the synchronization of the server lists. 
    /// It can happen for example if the config has not been received yet.
    /// </summary>
    public class UnknownPbpSyncProxy : IPbpSyncProxy
    {
        /// <summary>
        /// Never raised, since this proxy cannot fault.
        /// </summary>
        public event EventHandler Faulted;

        public bool IsFaulted => false;

        #region Public Methods

        public Task<bool> OpenAsync()
        {
            return Task.FromResult(true);
        }

        public void Dispose()
        {
            // N/A
        }

        public Task ActivateMatchingAsync(bool activate, List<Guid> plateContainers)
        {
            // Task.WhenAll with no tasks returns a task that has already completed.
            return Task.WhenAll(); // completes immediately
        }

        public Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(ICollection<PermitHit> permitHits)
        {
            // Throws on null input; an empty collection gives an empty result.
            Guard.ArgumentNotNull(permitHits, nameof(permitHits));

            // One result per input hit, in input order, every one marked HitValid, so no hit is
            // rejected while the state is unknown.
            ICollection<IsPermitHitsValidResult> results = new List<IsPermitHitsValidResult>();
            foreach (var permitHit in permitHits)
            {
                results.Add(new IsPermitHitsValidResult
                {
                    PermitHit = permitHit,
                    LastChanceLookupResult = LastChanceLookupResult.HitValid
                });
            }

            return Task.FromResult(results);
        }

        public Task<LastChanceLookupResult> IsPermitHitValidAsync(Guid entity, Plate plate)
        {
            return Task.FromResult(LastChanceLookupResult.HitValid);
        }

        public Task<bool> PingAsync()
        {
            // Ping reports false even though OpenAsync reports true, because no service is
            // actually reached.
            return Task.FromResult(false);
        }

        #endregion
    }
}
