using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The panel executed a silent duress on an intrusion area.</summary>
    public class IntrusionAreaDuressChange : IntrusionAreaChange
    {
        public static IntrusionAreaDuressChange Create(string areaUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => Create(new IntrusionAreaDuressChange(), EventTypes.Duress, areaUniqueId, alarmPanelIdentifier, timestamp);
    }
}
