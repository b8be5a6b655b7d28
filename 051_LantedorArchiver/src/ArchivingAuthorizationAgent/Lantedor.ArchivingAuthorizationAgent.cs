/*
 * Holds the request, event-argument and status types used to decide which agents may archive which
 * entities. Each MonitoredAgent keeps one EncoderStatus per encoder id and sums them up: the agent
 * allows archiving when any encoder allows it, and wants archiving when any encoder wants it. An
 * encoder's permission has three states, where unset counts as neither allowed nor forbidden. The
 * requests are data contracts carried in event arguments, and an internal comparer treats two
 * archiving requests as equal when they share the same agent and entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Data;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    [DataContract]
    public class ArchivingChangeRequest
    {
        public ArchivingChangeRequest(Guid agentId, Guid entityId, bool canArchive)
        {
            this.AgentId = agentId;
            this.EntityId = entityId;
            this.CanArchive = canArchive;
        }

        [DataMember]
        public Guid AgentId { get; set; }

        [DataMember]
        public bool CanArchive { get; set; }

        [DataMember]
        public Guid EntityId { get; set; }
    }

    [DataContract]
    public class ArchivingChangeRequestsEventArgs : EventArgs
    {
        public ArchivingChangeRequestsEventArgs(IEnumerable<ArchivingChangeRequest> requests)
            : this()
        {
            // The chained parameterless constructor must run first so that Requests exists before
            // AddRange fills it.
            this.Requests.AddRange(requests);
        }

        public ArchivingChangeRequestsEventArgs()
        {
            this.Requests = new List<ArchivingChangeRequest>();
        }

        [DataMember]
        public List<ArchivingChangeRequest> Requests { get; private set; }
    }

    internal class ArchivingChangeRequestEqualityComparer : IEqualityComparer<ArchivingChangeRequest>
    {
        /// <summary>
        /// CanArchive is left out of the comparison, so two requests for the same agent and entity
        /// with opposite flags count as duplicates.
        /// </summary>
        public bool Equals(ArchivingChangeRequest x, ArchivingChangeRequest y)
        {
            return x.AgentId == y.AgentId && x.EntityId == y.EntityId;
        }

        public int GetHashCode(ArchivingChangeRequest obj)
        {
            // This hashes the same two fields that Equals compares, which keeps hashing consistent
            // with equality.
            return obj.AgentId.GetHashCode() ^ obj.EntityId.GetHashCode();
        }
    }

    public class MonitoredAgent
    {
        public MonitoredAgent(Guid agentId)
        {
            this.Encoders = new Dictionary<Guid, EncoderStatus>(FairGuidComparer.Default);
            this.AgentId = agentId;
            // New agents start at priority 1.
            this.Priority = 1;
        }

        public int Priority { get; set; }

        public Guid AgentId { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<Guid, EncoderStatus> Encoders { get; set; }

        public bool IsArchivingAllowed
        {
            get
            {
                // Any returns false on an empty dictionary, so an agent with no encoders neither
                // allows nor wants archiving.
                return this.Encoders.Values.Any(encoderStatus => encoderStatus.IsArchivingAllowed);
            }
        }

        public bool WantArchiving
        {
            get
            {
                return this.Encoders.Values.Any(encoderStatus => encoderStatus.WantArchiving);
            }
        }

        public EncoderStatus this[Guid encoderId]
        {
            // An unknown encoder id throws KeyNotFoundException here, not null.
            get { return Encoders[encoderId]; }
        }

        /// <summary>
        /// This replaces any existing status with a fresh one and carries over only IsMaster. The
        /// redundant flag, the running flag and the archiving permission go back to their defaults.
        /// </summary>
        public void AddEncoder(Guid encoderId)
        {
            EncoderStatus current;
            var status = new EncoderStatus(encoderId);
            if (Encoders.TryGetValue(encoderId, out current))
            {
                status.IsMaster = current.IsMaster;
            }

            Encoders[encoderId] = status;
        }

        public void RemoveEncoder(Guid encoderId)
        {
            Encoders.Remove(encoderId);
        }
    }

    public class EncoderStatus
    {
        /// <summary>
        /// Null means no decision has been made yet, which is different from an explicit false.
        /// </summary>
        private bool? m_archivingAllowed;

        public EncoderStatus(Guid encoderId)
        {
            this.EncoderId = encoderId;
            this.IsRunning = true;
            // A new encoder starts as running and master, so WantArchiving is true right away.
            this.IsMaster = true;
            this.m_archivingAllowed = null;
        }

        public bool ArchivingAllowed
        {
            // This property can only be set; its value is read back through IsArchivingAllowed and
            // IsArchivingForbidden.
            set { m_archivingAllowed = value; }
        }

        public Guid EncoderId { get; private set; }

        public bool IsArchivingAllowed
        {
            get { return m_archivingAllowed ?? false; }
        }

        public bool IsArchivingForbidden
        {
            get
            {
                // With null, both properties give false. With true, only IsArchivingAllowed is
                // true. With false, only IsArchivingForbidden is true.
                return m_archivingAllowed == null ? false : !m_archivingAllowed.Value;
            }
        }

        public bool IsMaster { get; set; }

        public bool IsRedundant { get; set; }

        public bool IsRunning { get; set; }
        /// <summary>
        /// For example, a running encoder that is redundant but not master wants archiving, while
        /// any stopped encoder does not.
        /// </summary>
        public bool WantArchiving { get { return (IsMaster || IsRedundant) && IsRunning; } }
    }

    [DataContract]
    public class RedundantChangeRequest
    {
        public RedundantChangeRequest(Guid entityId, bool isRedundant)
        {
            this.EntityId = entityId;
            this.IsRedundant = isRedundant;
        }

        [DataMember]
        public Guid EntityId { get; set; }

        [DataMember]
        public bool IsRedundant { get; set; }
    }

    public class RedundantChangeRequestsEventArgs : EventArgs<RedundantChangeRequests>
    {
        public RedundantChangeRequestsEventArgs(RedundantChangeRequests data)
            : base(data)
        {
        }
    }

    [DataContract]
    public class RunningStateChangeRequest
    {
        public RunningStateChangeRequest(Guid entityId, bool isRunning)
        {
            this.EntityId = entityId;
            this.IsRunning = isRunning;
        }

        [DataMember]
        public Guid EntityId { get; set; }

        [DataMember]
        public bool IsRunning { get; set; }
    }

    public class RunningStateChangeRequestsEventArgs : Lantedor.EventArgs<RunningStateChangeRequests>
    {
        public RunningStateChangeRequestsEventArgs(RunningStateChangeRequests data)
            : base(data)
        {
        }
    }
}
