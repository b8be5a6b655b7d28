// Written from its callers (ArchivingAuthorizationProxy, AgentMap, the archiving authorization
// agent and module, IArchiver), in the form of RedundantChangeRequests beside them.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common
{
    /// <summary>Makes the agent master (it records) or failover (it stands by) for one encoder.</summary>
    [DataContract]
    public class MastershipChangeRequest
    {
        public MastershipChangeRequest(Guid entityId, bool master)
        {
            EntityId = entityId;
            Master = master;
        }

        [DataMember]
        public Guid EntityId { get; set; }

        [DataMember]
        public bool Master { get; set; }
    }

    /// <summary>The mastership changes sent in one call.</summary>
    [DataContract]
    public class MastershipChangeRequests : List<MastershipChangeRequest>
    {
        public MastershipChangeRequests()
        {
        }

        public MastershipChangeRequests(IEnumerable<MastershipChangeRequest> requests)
        {
            AddRange(requests);
        }

        /// <summary>The items, for serialization.</summary>
        [DataMember]
        private MastershipChangeRequest[] InnerList
        {
            get { return ToArray(); }
            set { AddRange(value); }
        }
    }
}
