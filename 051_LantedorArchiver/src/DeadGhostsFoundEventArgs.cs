/*
 * Carries the agent id and the unused ghost collection ids that the bridge logs line by line and
 * forwards when dead ghosts are found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver
{
    [DataContract]
    public class DeadGhostsFoundEventArgs : EventArgs
    {
        [DataMember] public Guid AgentId { get; private set; }
        [DataMember] public List<Guid> UnusedGhostCollections { get; private set; }

        /// <summary>
        /// The list is kept as the reference passed in.
        /// </summary>
        public DeadGhostsFoundEventArgs(Guid agentId, List<Guid> unusedGhostCollections)
        {
            AgentId = agentId;
            UnusedGhostCollections = unusedGhostCollections;
        }
    }
}
