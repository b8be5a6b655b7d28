using System;

namespace Lantedor.Synergis.Common.Interfaces.AccessManager
{
    /// <summary>An operator's override of a door's unlock schedule: unlocked (or locked) from StartTime to EndTime (UTC).</summary>
    public interface IDoorAutoUnlockOverride
    {
        bool IsUnlocking { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }
    }
}
