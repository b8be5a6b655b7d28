namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Lantedor.Archiver.Common;
    using Lantedor.Archiver.Common.Diagnostics;
    using Lantedor.Diagnostics.Exceptions;
    using Lantedor.Diagnostics.Logging;

    /// <summary>
    /// This class models collections of media agents of which their archiving is handled by this archiving
    /// authorization agent. It allows to receive add/remove request of media agents and updated information regarding
    /// the mastership, the running state and redundancy state of the agents it manages.
    /// Upon receiving a request or a new status, the agent map will determine which agents need to change their archiving
    /// status (archiving authorized/restricted).
    /// </summary>
    public class AgentMap : IDisposable
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets The concrete dictionary.
        /// </summary>
        internal Dictionary<Guid, MonitoredAgent> Agents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is disposed.
        /// </summary>
        private bool IsDisposed { get; set; }

        /// <summary>
        /// Gets or sets The lowest priority amongst our agent collections.
        /// </summary>
        internal int LowestPriority { get; set; }

        #endregion

        #region Private Properties
        private ILogger Logger { get; set; }
        #endregion

        #region Diagnostics

        /// <summary>
        /// Used for diagnostics information.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Configuration
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("AgentMap");
                // This walks priorities 1 to LowestPriority only, so agents at 0 or below are not
                // listed.
                for (int priority = 1;priority <= LowestPriority;priority++)
                {
                    sb.AppendFormat("    Priority {0}\r\n", priority);
                    foreach (var agent in GetAgentsByPriority(priority))
                    {
                        sb.AppendFormat("        AgentId:{0}\r\n", agent.AgentId);
                        sb.AppendFormat("            Priority:{0}\r\n", agent.Priority);
                        sb.AppendFormat("            IsArchivingAllowed:{0}\r\n", agent.IsArchivingAllowed);
                        sb.AppendFormat("            WantArchiving:{0}\r\n", agent.WantArchiving);
                        sb.AppendFormat("            Encoders:\r\n");
                        foreach (var kvp in agent.Encoders.Values)
                        {
                            sb.AppendFormat("                CollectionId:{0}\r\n", kvp.EncoderId);
                            sb.AppendFormat("                    IsRunning:{0}\r\n", kvp.IsRunning);
                            sb.AppendFormat("                    IsMaster:{0}\r\n", kvp.IsMaster);
                            sb.AppendFormat("                    IsRedundant:{0}\r\n", kvp.IsRedundant);
                            sb.AppendFormat("                    WantArchiving:{0}\r\n", kvp.WantArchiving);
                            // Encoders are tri-state: allowed, forbidden, or neither, which is
                            // shown as unknown.
                            sb.AppendFormat("                    IsArchivingAllowed:{0}\r\n", kvp.IsArchivingAllowed ? "yes" : kvp.IsArchivingForbidden ? "no" : "unknown");
                        }
                    }
                }

                return sb.ToString();
            }
        }
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// Default constructor. Initializes empty densely populated agent dictionary. All members are initialized. No field
        /// are left to a default state.
        /// </summary>
        public AgentMap()
        {
            // Starting at 1 means an empty map still has one priority level to walk.
            this.LowestPriority = 1;
            this.Agents = new Dictionary<Guid, MonitoredAgent>(FairGuidComparer.Default);
            this.Logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        /// <param name="disposing">True to dispose of unmanaged resources, false otherwise.</param>
        protected void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    this.Agents.Clear();
                }
                // The logger is released even when disposing is false.
                this.Logger.Dispose();
                IsDisposed = true;
            }
        }

        #endregion Constructor / Destructor

        #region Public methods
        /// <summary>
        /// Add a new agent to our collections.
        /// </summary>
        /// <param name="agentId">The guid of the new agent.</param>
        public void AddAgent(Guid agentId)
        {
            Logger.TraceDebug("AddAgent {0}", agentId);

            MonitoredAgent newAgent = new MonitoredAgent(agentId);

            // A duplicate throws without changing the map. Adding an agent yields no change
            // requests; its encoders are evaluated only once AddEncoders or a setter runs
            // Validate.
            if (this.Agents.ContainsKey(agentId))
            {
                Logger.TraceWarning("Exception: Agent {0} already in the list.", agentId);
                throw new ArgumentException("Agent already in the list.", "agentId");
            }

            this.Agents.Add(agentId, newAgent);
        }

        /// <summary>
        /// Add new encoders to an existing archiving agent.
        /// </summary>
        /// <param name="agentId">The guid of the archiving agent.</param>
        /// <param name="encoders">The list of guids of the new encoders being added.</param>
        /// <returns>The list of changes from the new agent configuration.</returns>
        public IEnumerable<ArchivingChangeRequest> AddEncoders(Guid agentId, List<Guid> encoders)
        {
            if(Logger.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Guid encoder in encoders)
                {
                    sb.AppendFormat("{0}\r\n", encoder);
                }
                Logger.TraceDebug(new TraceEntry
                {
                    Message = "Add {0} encoders to agent {1}.",
                    MessageArguments = new object[]
                    {
                        encoders.Count(),
                        agentId
                    },
                    DetailedMessage = sb.ToString()
                });
            }

            // An unknown agent id throws KeyNotFoundException before any encoder is added.
            MonitoredAgent agent = Agents[agentId];

            foreach (Guid encoderId in encoders)
            {
                agent.AddEncoder(encoderId);
            }

            return Validate();
        }

        /// <summary>
        /// Remove a media agent from our collections.
        /// </summary>
        /// <param name="agentId">The guid of the media agent to remove.</param>
        /// <returns>The list of changes resulting from the configuration after removing the agent.</returns>
        public IEnumerable<ArchivingChangeRequest> RemoveAgent(Guid agentId)
        {
            MonitoredAgent value;
            if (this.Agents.TryGetValue(agentId, out value))
            {
                this.Agents.Remove(agentId);
                this.Logger.TraceDebug("Agent {0} removed.", agentId);
            }
            else
            {
                this.Logger.TraceInformation("Request to remove Agent {0}, could not be found.", agentId);
            }

            // This is recomputed before Validate so the loop bound matches the remaining agents.
            // For example, removing the only agent at 3 while the rest sit at 1 drops the bound
            // from 3 to 1. Removing an unknown id is only logged and still revalidates.
            CalculateLowestPriority();

            return Validate();
        }

        /// <summary>
        /// Remove an encoder from an existing archiving agent collections.
        /// </summary>
        /// <param name="agentId">The guid of the archiving agent.</param>
        /// <param name="encoders">The list of guids of the encoders being removed.</param>
        /// <returns>The list of changes resulting from the new configuration of the archiving agent.</returns>
        public IEnumerable<ArchivingChangeRequest> RemoveEncoders(Guid agentId, List<Guid> encoders)
        {
            Logger.TraceDebug("Request to remove {0} encoders from agent {1}.", encoders.Count, agentId);

            MonitoredAgent agent = Agents[agentId];

            foreach (Guid id in encoders)
            {
                agent.RemoveEncoder(id);
            }

            return Validate();
        }
        /// <summary>
        /// Update mastership status and validate it.
        /// </summary>
        /// <param name="agentId">The guid of the agent for this mastership update.</param>
        /// <param name="requests">The list update request.</param>
        /// <returns>The list of changes resulting from the new configuration of the archiving agent.</returns>
        public IEnumerable<ArchivingChangeRequest> SetMastershipness(Guid agentId, IEnumerable<MastershipChangeRequest> requests)
        {
            if(Logger.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var newMastershipStatus in requests)
                {
                    sb.AppendFormat("{0}: {1}\r\n", newMastershipStatus.EntityId, newMastershipStatus.Master ? "Master" : "Failover");
                }
                Logger.TraceDebug(new TraceEntry
                {
                    Message = "Request to change mastership of {0} entities on agent {1}.",
                    MessageArguments = new object[]
                    {
                        requests.Count(),
                        agentId
                    },
                    DetailedMessage = sb.ToString()
                });
            }

            MonitoredAgent agent = Agents[agentId];

            // With debug tracing on, requests is enumerated up to three times, so it must give the
            // same items each time.
            foreach (var mastershipRequest in requests)
            {
                // An unknown EntityId throws KeyNotFoundException part way through. Earlier
                // requests in the list are already applied and Validate is not run.
                agent.Encoders[mastershipRequest.EntityId].IsMaster = mastershipRequest.Master;
            }

            return Validate();
        }

        /// <summary>
        /// Change the agent priority.
        /// </summary>
        /// <param name="agentId">The guid of the agent for which we want to change the priority.</param>
        /// <param name="newPriority">The new priority to apply to this agent.</param>
        /// <returns>The list of changes resulting from the new configuration of the archiving agent.</returns>
        public IEnumerable<ArchivingChangeRequest> SetPriority(Guid agentId, int newPriority)
        {
            Logger.TraceDebug("Agent {0} priority changed to {1}.", agentId, newPriority);

            List<ArchivingChangeRequest> changes = new List<ArchivingChangeRequest>();

            MonitoredAgent value;
            // An unknown agent throws ArgumentException here, while the other setters throw
            // KeyNotFoundException from the dictionary indexer.
            if (!this.Agents.TryGetValue(agentId, out value))
            {
                Logger.TraceWarning("Exception: Agent {0} is not already in the list.", agentId);
                throw new ArgumentException("Agent is not already in the list.", "agentId");
            }

            value.Priority = newPriority;

            // This must come before Validate. Raising an agent to 5 lifts the bound to 5 so the
            // loop reaches it.
            CalculateLowestPriority();

            changes.AddRange(Validate());

            return CheckChanges(changes);
        }

        /// <summary>
        /// Update running state status and validate it.
        /// </summary>
        /// <param name="agentId">The guid of the agent for this running state update.</param>
        /// <param name="requests">The list update request.</param>
        /// <returns>The list of changes resulting from the new configuration of the archiving agent.</returns>
        public IEnumerable<ArchivingChangeRequest> SetRunningState(Guid agentId, IEnumerable<RunningStateChangeRequest> requests)
        {
            if (Logger.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var newRunningStatus in requests)
                {
                    sb.AppendFormat("{0}: {1}\r\n", newRunningStatus.EntityId, newRunningStatus.IsRunning ? "Running" : "Offline");
                }
                Logger.TraceDebug(new TraceEntry
                {
                    Message = "Request to set running state of {0} entities on agent {1}.",
                    MessageArguments = new object[]
                    {
                        requests.Count(),
                        agentId
                    },
                    DetailedMessage = sb.ToString()
                }); 
            }

            MonitoredAgent agent = Agents[agentId];

            foreach (var runningRequest in requests) 
            {
                // As with mastership, an unknown EntityId throws after earlier entries were
                // applied, and Validate is skipped.
                agent.Encoders[runningRequest.EntityId].IsRunning = runningRequest.IsRunning;
            }

            return Validate();
        }

        /// <summary>
        /// Update redundant status and validate it.
        /// </summary>
        /// <param name="agentId">The guid of the agent for this redundant status update..</param>
        /// <param name="requests">The list update request.</param>
        /// <returns>The list of changes resulting from the new configuration of the archiving agent.</returns>
        public IEnumerable<ArchivingChangeRequest> SetRedundant(Guid agentId, IEnumerable<RedundantChangeRequest> requests)
        {
            if (Logger.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var newRedundancyStatus in requests)
                {
                    sb.AppendFormat("{0}: {1}\r\n", newRedundancyStatus.EntityId, newRedundancyStatus.IsRedundant ? "Redundant" : "Not redundant");
                }
                Logger.TraceDebug(new TraceEntry
                {
                    Message = "Request to set redundancy of {0} entities on agent {1}.",
                    MessageArguments = new object[]
                    {
                        requests.Count(),
                        agentId
                    },
                    DetailedMessage = sb.ToString()
                }); 
            }

            MonitoredAgent agent = Agents[agentId];

            foreach (var redundacyStatus in requests)
            {
                // As with mastership, an unknown EntityId throws after earlier entries were
                // applied, and Validate is skipped.
                agent.Encoders[redundacyStatus.EntityId].IsRedundant = redundacyStatus.IsRedundant;
            }

            return Validate();
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Calculate the lowest priority among the agents we manage.
        /// </summary>
        private void CalculateLowestPriority()
        {
            // Starting at 1 keeps LowestPriority at least 1 whatever the agents hold. For example,
            // agents at 1, 2 and 4 give 4.
            int lowestPriority = 1;

            foreach (var agent in this.Agents)
            {
                if (agent.Value.Priority > lowestPriority)
                {
                    lowestPriority = agent.Value.Priority;
                }
            }

            LowestPriority = lowestPriority;
        }

        /// <summary>
        /// Perform lasts sanity check on a change request.
        /// </summary>
        /// <param name="changes">The list of the requested changes.</param>
        /// <returns>The list of requested changes that past the sanity check.</returns>
        private IEnumerable<ArchivingChangeRequest> CheckChanges(IEnumerable<ArchivingChangeRequest> changes)
        {
            // Duplicates, as judged by ArchivingChangeRequestEqualityComparer, are only reported
            // through Assert; the returned sequence still contains them. The Distinct query is
            // lazy and runs when Count is called.
            var distinctChanges = changes.Distinct(new ArchivingChangeRequestEqualityComparer());

            if (changes.Count() != distinctChanges.Count())
            {
                Logger.Assert(false, "More than one change occur for a single encoder.");
            }

            foreach (var map in this.Agents)
            {
                // After validation, every encoder must be either allowed or forbidden.
                Logger.Assert(!map.Value.Encoders.Any(x => !x.Value.IsArchivingAllowed && !x.Value.IsArchivingForbidden),
                              "Encoders with unknown state should not exist at this point.");
            }

            return changes;
        }

        /// <summary>
        /// Enumerate the agents by priority.
        /// </summary>
        /// <param name="priority">The priority we want to enumerate</param>
        /// <returns>The list of agent for that priority</returns>
        internal IEnumerable<MonitoredAgent> GetAgentsByPriority(int priority)
        {
            // This is a lazy query over the live dictionary. Agents must not be added or removed
            // while a caller is enumerating it, or the dictionary throws
            // InvalidOperationException.
            return this.Agents.Values.Where(x => x.Priority == priority);
        }

        /// <summary>
        /// Calculate the priority of the agents that are currently archiving. The lowest number found so far.
        /// </summary>
        /// <returns>The highest priority (lowest number) that is currently archiving.</returns>
        private int GetArchivingPriority()
        {
            // This falls back to LowestPriority when no agent is archiving.
            int priority = this.LowestPriority;

            foreach (var agent in this.Agents)
            {
                if (agent.Value.IsArchivingAllowed && agent.Value.Priority < priority)
                {
                    priority = agent.Value.Priority;
                }
            }

            return priority;
        }

        /// <summary>
        /// Calculate the priority of the agents that want to archive. The lowest number found so far.
        /// </summary>
        /// <returns>The list of agent that want to archive.</returns>
        private int GetWantArchivingPriority()
        {
            // This falls back to LowestPriority when no agent wants to archive. Agents at that
            // number then take the authorizing branch of Validate, where only encoders that want
            // to archive are allowed.
            int priority = this.LowestPriority;

            foreach (var agent in this.Agents)
            {
                // Strict less-than means agents at the same number tie, which is harmless since
                // only the number is returned.
                if (agent.Value.WantArchiving && agent.Value.Priority < priority)
                {
                    priority = agent.Value.Priority;
                }
            }

            return priority;
        }

        /// <summary>
        /// Calculates our new state. It basically enumerates our agents in order validating their encoders
        /// based on their mastership status, their running state and redundancy status and the overall priority.
        /// </summary>
        /// <returns>The list of change requests to be made to our archiving agents.</returns>
        private IEnumerable<ArchivingChangeRequest> Validate()
        {
            List<ArchivingChangeRequest> changes = new List<ArchivingChangeRequest>();

            // Lower numbers win. For example, A at 1 not wanting, B at 2 wanting and C at 3
            // wanting gives 2, so only B's encoders may archive.
            int archivingPriority = GetWantArchivingPriority();

            // Agents with a priority below 1 are never visited here, so their encoders keep
            // whatever state they had.
            for (int priority = 1; priority <= this.LowestPriority; priority++)
            {
                foreach (var item in GetAgentsByPriority(priority))
                {
                    var agent = item; //For the closure

                    // Only agents whose number equals the best wanting priority may archive. Every
                    // agent sharing that number is authorized together. Agents at any other number
                    // have all their encoders forbidden, even encoders that want to archive.
                    if (agent.Priority == archivingPriority)
                    {
                        //this agent needs to have at least one encoder archiving
                        var authorizedEncoders = agent.Encoders.Values.Where(encoder => encoder.WantArchiving && !encoder.IsArchivingAllowed).ToList();

                        // Only encoders not already allowed produce a request, so running Validate
                        // again on an unchanged map yields no new authorizations.
                        changes.AddRange(authorizedEncoders.Select(encoder => new ArchivingChangeRequest(agent.AgentId, encoder.EncoderId, true)));

                        foreach (var encoder in authorizedEncoders)
                        {
                            // State is updated after the requests are built, and the next Validate
                            // compares against it.
                            encoder.ArchivingAllowed = true;
                        }
                    }
                    else
                    {
                        //all encoders should stop archiving if they are not already.
                        var forbiddedEncoders = agent.Encoders.Values.Where(encoder => !encoder.IsArchivingForbidden).ToList();

                        // Encoders that are already forbidden produce no request.
                        changes.AddRange(forbiddedEncoders.Select(encoder => new ArchivingChangeRequest(agent.AgentId, encoder.EncoderId, false)));

                        foreach (var encoder in forbiddedEncoders)
                        {
                            encoder.ArchivingAllowed = false;
                        }
                    }

                    //Cleanup encoders leftover
                    var leftover = agent.Encoders.Values.Where(encoder => !encoder.WantArchiving && !encoder.IsArchivingForbidden).ToList();
                    // In the authorizing branch, this forbids encoders that do not want to
                    // archive, including those still in the unknown state. That is what
                    // CheckChanges asserts afterwards: no encoder is left neither allowed nor
                    // forbidden.
                    changes.AddRange(leftover.Select(encoder => new ArchivingChangeRequest(agent.AgentId, encoder.EncoderId, false)));
                    foreach (var encoder in leftover)
                    {
                        encoder.ArchivingAllowed = false;
                    }
                }
            }

            if (this.Logger.IsDebugEnabled && changes.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in changes)
                {
                    sb.AppendFormat("{0} on agent {1} {2} archive.\r\n", item.EntityId, item.AgentId, item.CanArchive ? "can" : "can't");
                }
                Logger.TraceDebug(new TraceEntry
                {
                    Message = "{0} change of archiving generated by Archiving Authorization Agent.",
                    MessageArguments = new object[]
                    {
                        changes.Count
                    },
                    DetailedMessage = sb.ToString()
                }); 
            }
            return CheckChanges(changes);
        }
        #endregion Private methods
    }
}
