using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.Actions;

namespace Lantedor.AccessControl.Module.Controls.Actions
{
    /// <summary>
    /// Control to setup the action
    /// </summary>
    [ActionControl(ActionType.SoundBuzzer)]
    public sealed class ActionSoundBuzzerCtl : ActionEntitySelectionCtl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionSoundBuzzerCtl"/> class.
        /// </summary>
        public ActionSoundBuzzerCtl()
        {
        }
    }
}
