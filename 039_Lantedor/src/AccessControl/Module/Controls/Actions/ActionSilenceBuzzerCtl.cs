using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.Actions;

namespace Lantedor.AccessControl.Module.Controls.Actions
{
    /// <summary>
    /// Control to setup the action
    /// </summary>
    [ActionControl(ActionType.SilenceBuzzer)]
    public sealed class ActionSilenceBuzzerCtl : ActionEntitySelectionCtl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionSilenceBuzzerCtl"/> class.
        /// </summary>
        public ActionSilenceBuzzerCtl()
        {
        }
    }
}
