// Written from its caller in 043 (a panel plug-in's unit page launches one of the panel's custom actions).
using System.Xml.Linq;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection.Routables.Actions
{
    /// <summary>Runs a custom action of the intrusion unit named as recipient, as its plug-in's payload configures it.</summary>
    public class ExecuteCustomAlarmPanelAction : Action
    {
        /// <summary>The action's configuration and parameters, as the plug-in's control wrote them.</summary>
        public XElement Payload { get; set; }
    }
}
