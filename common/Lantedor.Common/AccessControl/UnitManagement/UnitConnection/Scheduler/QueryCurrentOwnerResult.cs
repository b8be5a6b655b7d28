// Written from its implementer and callers in 037 (the Access Manager checks who owns a unit before it takes one on).
using System;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler
{
    /// <summary>The role that owns a unit (none when OwnerGuid is null), and whether it sees the unit running.</summary>
    public class QueryCurrentOwnerResult
    {
        public Guid? OwnerGuid { get; set; }

        public string FriendlyName { get; set; }

        public bool OwnerThinksUnitIsHealthy { get; set; }
    }
}
