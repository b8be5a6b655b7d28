// Written from its callers in 043 (the trigger-alarm action's editor and its client handler).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Triggers the alarm of the intrusion area (or sensor input) named as recipient.</summary>
    public class TriggerIntrusionAlarmAction : Action
    {
        public TriggerIntrusionAlarmAction()
        {
            ActionType = ActionType.TriggerIntrusionAlarm;
        }

        public override bool IsWildcardSupported
        {
            get { return true; }
        }
    }
}
