using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleGeneral.ActionHandlers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.ActionHandlers
{
    /// <summary>
    ///   An action handler executing an Trigger Intrusion Alarm Action 
    ///   received from any of the Synergis™ Software applications.
    /// </summary>
    public sealed class TriggerIntrusionAlarmActionHandler : ActionHandler
    {
        /// <summary>
        ///   Handle the TriggerIntrusionAlarm Action
        /// </summary>
        public override ActionType ActionType
        {
            get
            {
                return ActionType.TriggerIntrusionAlarm;
            }
        }

        /// <summary>
        /// Determines if the action Handle the TriggerIntrusionAlarm Action can execute.
        /// </summary>
        /// <param name="action">The Trigger Intrusion Alarm Action.</param>
        /// <returns>The boolean value determines if the TriggerIntrusionAlarm Action can execute or not.</returns>
        /// <remarks>If the recipient or the sender doesnt have the necessary privilege to trigger an Alarm, we will not process the action.</remarks>
        public override bool CanExecute(Action action)
        {
            // Without a workspace or proxy the privileges cannot be checked, so the action is
            // refused.
            if (Workspace != null && Workspace.Proxy != null)
            {
                var currentUserGuid = Workspace.Proxy.CurrentUserGuid;
                // The current user and the action's recipient both need the TriggerIntrusionAlarm
                // privilege; if either one lacks it the action is refused before the base checks
                // run.
                if (!Workspace.Privileges.HasPrivilege(currentUserGuid, Privilege.TriggerIntrusionAlarm) ||
                        !Workspace.Privileges.HasPrivilege(action.Recipient, Privilege.TriggerIntrusionAlarm))
                {
                    return false;
                }
            } 
            else
            {
                return false;
            }

            return base.CanExecute(action);
        }
    }
}
