using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>What an alarm panel does by itself.</summary>
    [Flags]
    public enum AlarmPanelCapabilities
    {
        None = 0,
        /// <summary>The panel reports its areas itself; they cannot be created by hand.</summary>
        AutomaticIntrusionAreaDetection = 1
    }
}
