/*
 * Registers the base entity-selection control, unchanged, as the editor for the
 * cancel-postpone-arming action, in reaction usage only.
 */
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    [ActionControl(ActionType.IntrusionCancelPostponeArming, ActionUsage.Reaction)]
    public sealed class ActionCancelPostponeIntrusionAreaArmingCtl : ActionEntitySelectionCtl
    {
    }
}
