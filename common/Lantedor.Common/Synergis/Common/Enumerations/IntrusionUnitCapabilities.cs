using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>What an intrusion unit (panel) can do, as the directory keeps it.</summary>
    [Flags]
    public enum IntrusionUnitCapabilities
    {
        None = 0,
        Identify = 1,
        Reboot = 2,
        FirmwareUpgrade = 4,
        /// <summary>The unit's areas are read from the panel (synchronized), not created by hand.</summary>
        Synchronized = 8,
        SupportsIntrusade = 16,
    }
}
