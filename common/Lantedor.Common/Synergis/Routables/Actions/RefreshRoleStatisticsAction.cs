// Written from its callers in 054 (the refresh archiver contextual action asks an archiver role, or one of
// its agents, to send its statistics again).
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public class RefreshRoleStatisticsAction : Action
    {
        /// <summary>Only the statistics that are quick to gather.</summary>
        public bool QuickRefresh { get; set; }

        /// <summary>The agent of the archiver role asked; empty for the role itself.</summary>
        public Guid ArchiverAgentId { get; set; }
    }
}
