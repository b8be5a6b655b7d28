using System;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>What the role knows of a unit now: where it was last reached and its offline synchronization.</summary>
    public class UnitState
    {
        public IUnitConnectionInfo LastKnownConnectionInfo { get; set; }
        /// <summary>When the unit's offline data expires (UTC); MinValue or MaxValue when it does not.</summary>
        public DateTime OfflineSyncExpiration { get; set; } = DateTime.MinValue;
        /// <summary>When the unit was last synchronized (UTC); null when never.</summary>
        public DateTime? LastSyncUpdateUtc { get; set; }
        public bool IsSynchronizing { get; set; }
        /// <summary>Whether the unit was last put in lockdown.</summary>
        public bool IsLockedDown { get; set; }
    }
}
