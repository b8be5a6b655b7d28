// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Routables
{
    /// <summary>An analog monitor's answer to a DisplayOnAnalogMonitor action: which monitor, and the text of what happened.</summary>
    public class DisplayOnAnalogMonitorResponseAction : Lantedor.Synergis.Routables.Actions.Action
    {
        public DisplayOnAnalogMonitorResponseAction()
        {
            ActionType = Lantedor.Synergis.Common.Enumerations.ActionType.DisplayOnAnalogMonitorResponse;
        }

        /// <summary>An answer, routed back to the action's sender.</summary>
        public override Lantedor.Synergis.Routables.RoutableType RoutableType { get { return Lantedor.Synergis.Routables.RoutableType.ResponseAction; } }

        public DisplayResult Result { get; set; } = new DisplayResult();

        /// <summary>The monitor that answered and the resource id of its answer's text.</summary>
        public class DisplayResult
        {
            public System.Guid Guid { get; set; }

            public int ResourceId { get; set; }
        }
    }
}
