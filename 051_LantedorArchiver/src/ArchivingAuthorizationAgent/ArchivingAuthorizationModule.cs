using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lantedor.Archiver.Common;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// This module manages the mastership in a multiple archiving agent environment. The class is non-thread safe.
    /// </summary>
    public class ArchivingAuthorizationModule : IDisposable
    {
        // ---------------------------------------------------------------------------------------------------------
        #region Public content

        /// <summary>
        /// Used to be notified of the different authentications' required changes.
        /// Raised when one or more authentication change requests are merged together.
        /// <see cref="ArchivingChangeRequestsEventArgs"/> to view what information are provided to the event handlers.
        /// </summary>
        public event EventHandler<ArchivingChangeRequestsEventArgs> ArchivingChanged;

        /// <summary>
        /// Creates a archiving authorization module. Note: Nothing (encoder, agent) should be added before the listener is attached.
        /// </summary>
        public ArchivingAuthorizationModule()
        {
            // Every public member uses this map, so it is created here and never replaced.
            Agents = new AgentMap();
        }

        /// <summary>
        /// Disposes the module.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds <paramref name="encoders"/> to the archiver <paramref name="agentId"/> encoders list.
        /// </summary>
        /// <param name="agentId">The agent to update.</param>
        /// <param name="encoders">The entities guid to add (they must be encoders and not archivingResource).</param>
        public void AddEncoders(Guid agentId, List<Guid> encoders)
        {
            // Every public operation follows this order: the map is updated first, then its
            // returned requests are raised at once on the caller's thread. Handlers therefore see
            // the state after the change.
            var request = Agents.AddEncoders(agentId, encoders);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Registers archiving agent.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        public void Register(Guid agentId)
        {
            // Unlike the other operations, registering raises no event. A new agent causes no
            // reassignment until it has encoders or state changes.
            Agents.AddAgent(agentId);
        }

        /// <summary>
        /// Removes <paramref name="encoders"/> from the archiver <paramref name="agentId"/> encoders list.
        /// </summary>
        /// <param name="agentId">The agent to update.</param>
        /// <param name="encoders">The entities guid to remove.</param>
        public void RemoveEncoders(Guid agentId, List<Guid> encoders)
        {
            var request = Agents.RemoveEncoders(agentId, encoders);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Asks the ArchivingAuthorizationModule to set the agent's encoders mastership according to these requests.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        /// <param name="requests">Deserialized set of mastership requests.</param>
        public void SetMastershipness(Guid agentId, IEnumerable<MastershipChangeRequest> requests)
        {
            var request = Agents.SetMastershipness(agentId, requests);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Asks the ArchivingAuthorizationModule to set the agent's encoders priority to <paramref name="priority"/>.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        /// <param name="priority">new priority for the agent.</param>
        public void SetPriority(Guid agentId, int priority)
        {
            var request = Agents.SetPriority(agentId, priority);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Asks the ArchivingAuthorizationModule to update the <paramref name="requests"/> state.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        /// <param name="requests">Deserialized set of runningstate change requests.</param>
        public void SetRunningState(Guid agentId, IEnumerable<RunningStateChangeRequest> requests)
        {
            var request = Agents.SetRunningState(agentId, requests);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Asks the ArchivingAuthorizationModule to update the <paramref name="requests"/> state.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        /// <param name="requests">Deserialized set of redundant change requests.</param>
        public void SetRedundant(Guid agentId, IEnumerable<RedundantChangeRequest> requests)
        {
            var request = Agents.SetRedundant(agentId, requests);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// Reset the apply the state as unregistered.
        /// </summary>
        /// <param name="agentId">Agent guid.</param>
        public void Unregister(Guid agentId)
        {
            var request = Agents.RemoveAgent(agentId);

            InvokeArchivingChanged(new ArchivingChangeRequestsEventArgs(request));
        }

        /// <summary>
        /// This is hidden from editor browsing. It only passes through the map's configuration
        /// text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Configuration => Agents.Configuration;

        #endregion

        // ---------------------------------------------------------------------------------------------------------
        #region Private content

        /// <summary>
        /// Sends the change requests to the multiple subscribers.
        /// </summary>
        /// <param name="e"></param>
        void InvokeArchivingChanged(ArchivingChangeRequestsEventArgs e)
        {
            // An empty change set raises no event, so calls that change nothing never reach
            // subscribers. The map must return a non-null list here, or this line throws.
            if (e.Requests.Count == 0)
                return;

            // The delegate is copied to a local so the null check and the call see the same
            // handler list, even if a handler is removed in between.
            var handler = ArchivingChanged;
            // With no subscribers the requests are dropped and not kept for later. This is why
            // listeners must attach before any agent or encoder is added.
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Disposes the resources of the module.
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops, so the agent map is disposed at most once.
            if (!IsDisposed)
            {
                // Only the explicit Dispose path disposes the agent map.
                if (disposing)
                {
                    Agents.Dispose();
                }
                IsDisposed = true;
            }
        }

        private AgentMap Agents { get; set; }

        private bool IsDisposed { get; set; }

        #endregion
    }
}
