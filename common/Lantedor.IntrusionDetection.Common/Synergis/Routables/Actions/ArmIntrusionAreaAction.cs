// Written from its caller in 043 (the arm action's editor in the event-to-action dialogs).
using Lantedor.IntrusionDetection.Common;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Arms the intrusion area named as recipient, with the arming given.</summary>
    public class ArmIntrusionAreaAction : Action
    {
        public ArmIntrusionAreaAction()
        {
            ActionType = ActionType.IntrusionArm;
        }

        public ArmingData Arming { get; set; }

        public override bool IsWildcardSupported
        {
            get { return true; }
        }
    }
}
