// Written from its callers in 045 (activity trail entries sent as actions).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using DescriptionHelper = Lantedor.Directory.Proxy.Helpers.DescriptionHelper;

namespace Lantedor.Platform.Common.Core.Actions
{
    public static class ActionsHelper
    {
        /// <summary>The trail entry of an activity of the initiator on the impacted entity; null when the impacted entity is unknown.</summary>
        public static ActivityTrailInfo BuildActivityTrailInfo(IDatastoreProxy proxy, ActivityType activityType, Guid initiatorId, Guid impactedEntityId, DescriptionHelper description)
        {
            var impacted = proxy.EntityManager.GetEntity<IBOEntity>(impactedEntityId);
            if (impacted == null)
                return null;
            var initiator = proxy.EntityManager.GetEntity<IBOEntity>(initiatorId);
            return new ActivityTrailInfo
            {
                Activity = activityType,
                InitiatorEntityId = initiatorId,
                InitiatorEntityName = initiator?.Name,
                InitiatorEntityType = initiator?.Type ?? EntityType.None,
                ImpactedEntityId = impactedEntityId,
                ImpactedEntityName = impacted.Name,
                ImpactedEntityType = impacted.Type,
                Description = description?.Serialize(),
                Machine = Environment.MachineName,
                ApplicationType = proxy.ApplicationType,
            };
        }

        public static InsertActivityTrailsAction CreateActionInsertActivityTrails(IDatastoreProxy proxy, ActivityTrailInfo activityTrailInfo)
        {
            var action = new InsertActivityTrailsAction();
            action.InsertList.Add(activityTrailInfo);
            return action;
        }

        /// <summary>The trail entry of an activity of the proxy's user on the entity (054's snapshot and unit audits).</summary>
        public static ActivityTrailInfo BuildActivityTrailInfo(IDatastoreProxy proxy, ActivityType activityType, Guid impactedEntityId, IDescriptionHelper description)
        {
            return BuildActivityTrailInfo(proxy, activityType, proxy.CurrentUserGuid, impactedEntityId, description as DescriptionHelper);
        }

        public static InsertActivityTrailsAction CreateActionInsertActivityTrails(IDatastoreProxy proxy, System.Collections.Generic.IEnumerable<ActivityTrailInfo> activityTrailInfos)
        {
            var action = new InsertActivityTrailsAction();
            action.InsertList.AddRange(activityTrailInfos);
            return action;
        }

        /// <summary>
        /// The trail entry of an activity of the proxy's user (054's tailing turned on or off), on the entity given or on
        /// none (Guid.Empty), with no description.
        /// </summary>
        public static ActivityTrailInfo BuildActivityTrailInfo(IDatastoreProxy proxy, ActivityType activityType, Guid impactedEntityId)
        {
            if (impactedEntityId != Guid.Empty)
                return BuildActivityTrailInfo(proxy, activityType, proxy.CurrentUserGuid, impactedEntityId, null);
            var initiator = proxy.EntityManager.GetEntity<IBOEntity>(proxy.CurrentUserGuid);
            return new ActivityTrailInfo
            {
                Activity = activityType,
                InitiatorEntityId = proxy.CurrentUserGuid,
                InitiatorEntityName = initiator?.Name,
                InitiatorEntityType = initiator?.Type ?? EntityType.None,
                ImpactedEntityId = Guid.Empty,
                ImpactedEntityType = EntityType.None,
                Machine = Environment.MachineName,
                ApplicationType = proxy.ApplicationType,
            };
        }

        /// <summary>Whether the user may act on another application remotely (054's CCTV keyboard sends matrix commands
        /// to the application showing a monitor): the remote Security Desk privilege on that application.</summary>
        public static bool HasRemoteAccess(IDatastoreProxy proxy, Guid userGuid, Guid applicationGuid)
        {
            return proxy.SecurityManager.IsPrivilegeGranted(Privilege.RemoteSecurityDeskTask, userGuid, applicationGuid);
        }
    }
}
