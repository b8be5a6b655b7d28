/*
 * Ties an entity-selection action control to the AntiPassback action type through the
 * ActionControl attribute, and offers it only for actions triggered from events or tasks; all
 * display and behavior come from ActionEntitySelectionCtl.
 */
using System.Windows;
using Lantedor.AccessControl.BusinessObjects;
using Lantedor.AccessControl.Common;
using Lantedor.AccessControl.Routables.Actions;
using Lantedor.Platform.BusinessObjects.Routable;
using Lantedor.Platform.DataModel.ExpressionDataModel;
using Lantedor.Platform.Reporting.Strings;
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.AccessControl.Module.Controls.Actions
{
    /// <summary>
    /// Control for the anti pass back exemption action.
    /// </summary>
    [ActionControl(ActionType.AntiPassback, ActionUsage.TriggerFromEvent | ActionUsage.TriggerFromTask)]
    sealed public class ActionAntiPassbackExemptionCtl : ActionEntitySelectionCtl
    {
        #region Constructors

        /// <summary>
        /// Only chains to the base constructor, so the base control does all setup.
        /// </summary>
        public ActionAntiPassbackExemptionCtl() : base()
        {
        }
        #endregion Constructors
    }
}
