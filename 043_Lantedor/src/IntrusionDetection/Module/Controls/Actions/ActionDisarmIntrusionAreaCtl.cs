/*
 * Registers the base entity-selection control, with no changes, as the editor for the disarm
 * action in any usage.
 */
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    [ActionControl(ActionType.IntrusionDisarm, ActionUsage.Any)]
    public sealed class ActionDisarmIntrusionAreaCtl : ActionEntitySelectionCtl
    {
    }
}
