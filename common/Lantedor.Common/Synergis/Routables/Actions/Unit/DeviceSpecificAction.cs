// Written from its caller in 039 (the VertX input editor asks the unit for its A/D values): an action of the
// unit's own extension, in that extension's XML, which the Access Manager hands to the unit (SendUnitAction).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    public class DeviceSpecificAction : Action
    {
        public DeviceSpecificAction()
        {
            ActionType = ActionType.SendUnitAction;
        }

        /// <summary>The action in the extension's XML (038's DoAction reads it).</summary>
        public string XmlAction { get; set; }
    }
}
