/*
 * Ties an entity-selection action control to the OpenDoor action type through the ActionControl
 * attribute, and offers it for actions triggered from events, tasks or the rule watcher; the
 * sealed class adds no members, so all behavior comes from ActionEntitySelectionCtl.
 */
using System.Windows;
using Lantedor.AccessControl.BusinessObjects;
using Lantedor.Platform.BusinessObjects.Interfaces;
using Lantedor.Platform.DataModel.ExpressionDataModel;
using Lantedor.Platform.Routables.Actions;
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.Platform;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.AccessControl.Routables.Actions;
using Lantedor.AccessControl.DataModel;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.Reporting.Strings;

namespace Lantedor.AccessControl.Module.Controls.Actions
{
    /// <summary>
    /// Control for the open door action.
    /// </summary>
    [ActionControl(ActionType.OpenDoor, ActionUsage.TriggerFromEvent | ActionUsage.TriggerFromTask | ActionUsage.TriggerFromRuleWatcher)]
    public sealed class ActionOpenDoorCtl : ActionEntitySelectionCtl
    {
        /// <summary>
        /// Only chains to the base constructor, so instances are set up entirely by the base
        /// control.
        /// </summary>
        public ActionOpenDoorCtl()
            : base()
        {
        }
    }
}
