// Written from its callers in 043 (the intrusion enroller, unit page, bypass actions and activity trail).
using System;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Routables.Actions;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Builds the actions the client sends by hand, ready to send.</summary>
    public static class ActionHelper
    {
        /// <summary>An action of the class and type to the recipient, sent by the workspace's user.</summary>
        public static T CreateManualAction<T>(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ActionType actionType, Guid recipient)
            where T : Action, new()
        {
            var action = ActionBuilder.Build<T>(actionType);
            action.Recipient = recipient;
            action.SourceApplication = workspace.Proxy.ApplicationGuid;
            TBOEntity.InitializeManualAction(action, workspace.Proxy.ApplicationGuid, workspace.Proxy.CurrentUserGuid);
            return action;
        }

        /// <summary>Asks the role to enrol the unit into the partition; the user and application default to the proxy's own.</summary>
        public static Action CreateActionAddUnit(IDatastoreProxy proxy, IBORole role, AddUnitInfo unitInfo, Guid partition, Guid user, Guid application)
        {
            var action = new EnrollUnitAction
            {
                Recipient = role.EntityGuid,
                ExternalSystem = role.EntityGuid,
                SourceApplication = proxy.ApplicationGuid,
                RequestId = Guid.NewGuid(),
                UnitInfo = unitInfo,
                Partition = partition,
            };
            if (application != Guid.Empty)
            {
                action.DestinationApplications.Add(application);
            }

            TBOEntity.InitializeManualAction(action, proxy.ApplicationGuid, user == Guid.Empty ? proxy.CurrentUserGuid : user);
            return action;
        }

        /// <summary>Runs one of the unit's custom actions, as its plug-in's payload configures it.</summary>
        public static Action CreateActionExecuteCustomAlarmPanel(IDatastoreProxy proxy, Guid intrusionUnit, XElement payload)
        {
            var action = new ExecuteCustomAlarmPanelAction { Recipient = intrusionUnit, Payload = payload, SourceApplication = proxy.ApplicationGuid };
            TBOEntity.InitializeManualAction(action, proxy.ApplicationGuid, proxy.CurrentUserGuid);
            return action;
        }

        /// <summary>An empty list of activity trail entries to write.</summary>
        public static Action CreateActionInsertActivityTrails(IDatastoreProxy proxy)
        {
            return new InsertActivityTrailsAction { SourceApplication = proxy.ApplicationGuid };
        }

        /// <summary>The entry telling that the proxy's user did the activity to the entity.</summary>
        public static ActivityTrailInfo BuildActivityTrailInfo(IDatastoreProxy proxy, ActivityType activityType, Guid entity, IDescriptionHelper description)
        {
            var info = new ActivityTrailInfo
            {
                Activity = activityType,
                InitiatorEntityId = proxy.CurrentUserGuid,
                InitiatorEntityType = EntityType.User,
                ImpactedEntityId = entity,
                Machine = Environment.MachineName,
                Description = description == null ? null : TLanguage.GetString(description.Template),
            };
            var user = proxy.EntityManager.GetEntity<IBOEntity>(proxy.CurrentUserGuid);
            if (user != null)
            {
                info.InitiatorEntityName = user.Name;
            }

            var impacted = proxy.EntityManager.GetEntity<IBOEntity>(entity);
            if (impacted != null)
            {
                info.ImpactedEntityName = impacted.Name;
                info.ImpactedEntityType = impacted.Type;
            }

            return info;
        }
    }
}
