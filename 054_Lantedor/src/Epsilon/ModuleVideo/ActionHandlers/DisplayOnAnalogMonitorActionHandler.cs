using System;
using Lantedor.Epsilon.ModuleGeneral.ActionHandlers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleVideo.ActionHandlers
{
    /// <summary>
    /// An action handler for the DisplayOnAnalogMonitorAction
    /// </summary>
    public sealed class DisplayOnAnalogMonitorActionHandler : ActionHandler
    {
        #region ActionHandlerBase Overrides

        /// <summary>
        /// Gets whether or not the user can execute the action depending on their privileges
        /// </summary>
        /// <param name="action">The action that contains routing information</param>
        /// <returns>True if the action can fire, false otherwise</returns>
        public override bool CanExecute(Action action)
        {
            // Any other action type is refused outright.
            var displayOnAnalogMonitorAction = action as DisplayOnAnalogMonitorAction;
            if (displayOnAnalogMonitorAction != null)
            {
                // Both the desk display privilege and the video privilege are required; lacking
                // either refuses the action.
                if(!Workspace.Privileges.HasPrivilege(Privilege.DisplayEntityInSecurityDesk)
                    || !Workspace.Privileges.HasPrivilege(Privilege.AllowVideo))
                {
                    return false;
                }

                // An empty entity id skips the visibility check; a non-empty one must be visible
                // to the user.
                if (displayOnAnalogMonitorAction.EntityId != Guid.Empty && !IsEntityVisible(displayOnAnalogMonitorAction.EntityId))
                {
                    return false;
                }

                // The recipient follows the same rule: empty is allowed, otherwise it must be
                // visible.
                if (displayOnAnalogMonitorAction.Recipient != Guid.Empty && !IsEntityVisible(displayOnAnalogMonitorAction.Recipient))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // The base handler gets the final say only after all checks above pass.
            return base.CanExecute(action);
        }

        /// <summary>
        /// Gets the type of action that can be handled by this handler
        /// </summary>
        public override ActionType ActionType
        {
            get { return ActionType.DisplayOnAnalogMonitor; }
        }

        #endregion
    }
}
