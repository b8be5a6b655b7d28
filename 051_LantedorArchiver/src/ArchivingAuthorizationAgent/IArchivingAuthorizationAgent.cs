/*
 * Contract for a component that takes per-agent settings keyed by agent Guid (encoder lists,
 * mastership, running state, redundancy, priority) and reports archiving changes through an event.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.Common;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    public interface IArchivingAuthorizationAgent
    {
        /// <summary>
        /// Nothing here specifies which calls raise this event.
        /// </summary>
        event EventHandler<ArchivingChangeRequestsEventArgs> ArchivingChanged;

        void AddEncoders(Guid agentId, List<Guid> encoders);
        void Register(Guid agentId);
        void RemoveEncoders(Guid agentId, List<Guid> encoders);
        void SetMastershipness(Guid agentId, MastershipChangeRequests requests);
        void SetRunningState(Guid agentId, RunningStateChangeRequests requests);
        void SetRedundant(Guid agentId, RedundantChangeRequests requests);
        void SetPriority(Guid agentId, Int32 priority);
    }
}
