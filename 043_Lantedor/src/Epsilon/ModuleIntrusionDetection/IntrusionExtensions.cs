/*
 * Builds and sends intrusion area arming actions on behalf of the current user, and can record
 * each arming in the activity trail. TryArmIntrusionArea is the entry point: it validates the
 * request, builds an arm action, and lets PrepareManualAction address and initialize it. It then
 * sends the action through the proxy's event manager and, when asked, calls SendActivityTrail.
 * Both private helpers work on the datastore proxy taken from the workspace.
 */
namespace Lantedor.Epsilon.ModuleIntrusionDetection
{
    using System;
    using Lantedor.IntrusionDetection.Common;
    using Lantedor.Sentinel.DSProxy.BO;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Synergis.Routables.Actions.AuditTrail;
    using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// Intrusion extensions
    /// </summary>
    internal static class IntrusionExtensions
    {
        /// <summary>
        /// Addresses the action to the recipient. When the recipient entity is found, it also
        /// copies the owners' master external entity and role onto the action. Manual-action
        /// initialization runs in either case, using the proxy's application and current user
        /// Guids.
        /// </summary>
        private static void PrepareManualAction(this IDatastoreProxy proxy, Guid recipient, Lantedor.Synergis.Routables.Actions.Action action)
        {
            action.Recipient = recipient;

            IBOEntity recipientEntity = proxy.EntityManager.GetEntity<IBOEntity>(recipient);
            if (recipientEntity != null)
            {
                action.ExternalEntity = recipientEntity.Owners.MasterExternalEntity;
                action.ExternalSystem = recipientEntity.Owners.MasterRole;
            }

            TBOEntity.InitializeManualAction(action, proxy.ApplicationGuid, proxy.CurrentUserGuid);
        }

        /// <summary>
        /// Returns false without sending anything when validation fails or the built action is not
        /// an ArmIntrusionAreaAction. Otherwise it returns the result of SendAction, which the
        /// activity trail step does not change.
        /// </summary>
        public static bool TryArmIntrusionArea(this IWorkspace workspace, Guid intrusionArea, ArmingData arm, bool activityTrail = true)
        {
            if (!IntrusionValidation.CanArmIntrusionArea(workspace, intrusionArea, arm))
            {
                return false;
            }

            if (!(ActionBuilder.Build(ActionType.IntrusionArmAction) is ArmIntrusionAreaAction action))
            {
                return false;
            }

            action.Arming = arm;
            workspace.Proxy.PrepareManualAction(intrusionArea, action);

            bool result = workspace.Proxy.EventManager.SendAction(action);

            if (activityTrail)
            {
                // Any scope other than Master is recorded as a perimeter arm.
                var activity = arm.Scope == ArmingData.ArmScope.Master
                    ? ActivityType.IntrusionAreaArmMaster
                    : ActivityType.IntrusionAreaArmPerimeter;
                workspace.Proxy.SendActivityTrail(intrusionArea, activity);
            }

            return result;
        }

        private static void SendActivityTrail(this IDatastoreProxy proxy, Guid entity, ActivityType activityType, IDescriptionHelper description = null)
        {
            // The insert action gets the trail entry only when both the cast and the trail info
            // build succeed.
            var insertAction = ActionHelper.CreateActionInsertActivityTrails(proxy) as InsertActivityTrailsAction;
            if (insertAction != null)
            {
                if (ActionHelper.BuildActivityTrailInfo(proxy, activityType, entity, description) is ActivityTrailInfo activityTrail)
                {
                    insertAction.InsertList.Add(activityTrail);
                }
            }

            proxy.EventManager.SendAction(insertAction);
        }
    }
}
