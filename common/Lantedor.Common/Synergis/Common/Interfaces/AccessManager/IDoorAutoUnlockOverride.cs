using System;

namespace Lantedor.Synergis.Common.Interfaces.AccessManager
{
    /// <summary>An operator's override of a door's unlock schedule: unlocked (or locked) from Start to End.</summary>
    public interface IDoorAutoUnlockOverride
    {
        bool IsUnlocked { get; set; }

        DateTime Start { get; set; }

        DateTime End { get; set; }
    }
}
