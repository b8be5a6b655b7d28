/*
 * Reports an area's new capabilities. Create tags the change EventTypes.None, so only its type and
 * Capabilities set it apart from other changes.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An intrusion area's capabilities changed.</summary>
    public class IntrusionAreaCapabilitiesChange : IntrusionAreaChange
    {
        public IntrusionAreaCapabilities Capabilities { get; private set; }

        public static IntrusionAreaCapabilitiesChange Create(IntrusionAreaCapabilities capabilities, string areaUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => Create(new IntrusionAreaCapabilitiesChange { Capabilities = capabilities }, EventTypes.None, areaUniqueId, alarmPanelIdentifier, timestamp);
    }
}
