// Written from its caller (047's alarm helper): an active alarm of the workstation, as the alarm
// monitoring shows it, and the event fields a tile of it is built from.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public class AlarmItem
    {
        public AlarmItem(Guid alarm, int instanceId, AlarmState state, DateTime triggerTime)
        {
            UniqueId = alarm;
            InstanceId = instanceId;
            State = state;
            TriggerTime = triggerTime;
        }

        /// <summary>An alarm instance to acknowledge for the reason given (054's analog monitor shows the alarm it plays).</summary>
        public AlarmItem(int instanceId, Guid alarm, AckReason reason, AlarmState state)
            : this(alarm, instanceId, state, DateTime.MinValue)
        {
            Reason = reason;
        }

        /// <summary>Why the alarm is acknowledged.</summary>
        public AckReason Reason { get; }

        /// <summary>The alarm's event fields (ToFields), where a content builder takes fields.</summary>
        public static implicit operator FieldsCollection(AlarmItem item)
        {
            return item == null ? null : item.ToFields();
        }

        /// <summary>The alarm entity.</summary>
        public Guid UniqueId { get; }

        public int InstanceId { get; }

        public AlarmState State { get; }

        public DateTime TriggerTime { get; }

        /// <summary>The fields of the alarm's event (AlarmGuid, AlarmInstanceID, AlarmState, AlarmTriggerTime).</summary>
        public FieldsCollection ToFields()
        {
            var fields = new FieldsCollection();
            fields.SetValue("AlarmGuid", UniqueId);
            fields.SetValue("AlarmInstanceID", InstanceId);
            fields.SetValue("AlarmState", State);
            fields.SetValue("AlarmTriggerTime", TriggerTime);
            return fields;
        }
    }
}
