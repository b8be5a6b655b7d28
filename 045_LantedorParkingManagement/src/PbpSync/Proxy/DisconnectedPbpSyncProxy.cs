/*
 * Implements IPbpSyncProxy for a connection that has no server link. OpenAsync always reports
 * success, so when UpdateConnectionAsync opens it the swap goes through and the Disconnected
 * status is published. Every server call throws a CommunicationException naming the host and port.
 * PbpSyncConnection turns that into a failed ping, a false ActivateMatchingAsync, or a
 * ServerUnreachable validation result. IsFaulted is always false, nothing raises Faulted, and
 * Dispose has nothing to release.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Helper;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    public class DisconnectedPbpSyncProxy : IPbpSyncProxy
    {
        private readonly string m_communicationExceptionMsg;

        public event EventHandler Faulted;

        public bool IsFaulted => false;

        public Task<bool> OpenAsync()
        {
            return Task.FromResult(true);
        }

        internal DisconnectedPbpSyncProxy(string hostname, int wcfPort)
        {
            // The message is built once from the host and port given at construction, so each
            // failed call reports the server it was meant to reach.
            m_communicationExceptionMsg = $"No connection established with the Pay-By-Plate server: {ServerInfoFormatter.Format(hostname, wcfPort)}";
        }

        public void Dispose()
        {
            /*Never opened or closed*/
        }

        public Task<bool> PingAsync()
        {
            throw new CommunicationException(m_communicationExceptionMsg);
        }
        
        public Task<LastChanceLookupResult> IsPermitHitValidAsync(Guid entity, Plate plate)
        {
            throw new CommunicationException(m_communicationExceptionMsg);
        }

        public Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(ICollection<PermitHit> permitHits)
        {
            throw new CommunicationException(m_communicationExceptionMsg);
        }

        public Task ActivateMatchingAsync(bool activate, List<Guid> plateContainers)
        {
            throw new CommunicationException(m_communicationExceptionMsg);
        }
    }
}
