/*
 * Marks an area's alarm as canceled and carries no data of its own; Create only fills the base
 * fields with the AlarmCanceled type.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The alarm of an intrusion area stopped.</summary>
    public class IntrusionAreaAlarmCanceledChange : IntrusionAreaChange
    {
        public static IntrusionAreaAlarmCanceledChange Create(string areaUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => Create(new IntrusionAreaAlarmCanceledChange(), EventTypes.AlarmCanceled, areaUniqueId, alarmPanelIdentifier, timestamp);
    }
}
