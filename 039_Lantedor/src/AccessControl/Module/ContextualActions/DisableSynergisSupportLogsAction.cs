using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Extensions;
using Lantedor.Synergis.Routables.Actions.AccessManager;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Common;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Executes the commands to disable support logs.
    /// </summary>
    [ContextualAction(295, "{4E3DF5F0-C25C-491F-816B-F9CE1B529A8E}")]
    public sealed class DisableSynergisSupportLogsAction : CommonTaskContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        /// <remarks> 
        /// This GUID needs to be immutable even in newer versions of the SDK so the tasks can track user preferences.
        /// </remarks>
        public override Guid Id
        {
            get
            {
                return new Guid("{9AB7B244-C83E-46FE-A5D5-A3FF89B5D9C4}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisableSynergisSupportLogsAction"/> class.
        /// </summary>
        public DisableSynergisSupportLogsAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Edit);
            Name = TLanguage.GetString(Tokens.IDS_DisableSoftwireEngineeringLogsCommandText);
        }

        /// <summary>
        /// Determines whether this instance can execute the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>true if this instance can execute the specified context; otherwise, false.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
                return false;

            bool found = false;
            // An empty or null selection, or a missing proxy, leaves the task unavailable.
            if (context.SelectedEntities != null && context.SelectedEntities.Any() && Proxy != null)
            {
                // Each selected guid is resolved once as a generic entity, once as a role and once
                // as a unit; a guid only contributes to the sets whose type it matches.
                var entities = (from guid in context.SelectedEntities
                                select Proxy.EntityManager.GetEntity<IBOEntity>(this.GetUnderlyingGuid(guid))).Where(entity => entity != null);
                var roles = from guid in context.SelectedEntities
                            select Proxy.EntityManager.GetEntity<IBORole>(this.GetUnderlyingGuid(guid)) into role
                            where role != null
                            select role;
                var roleServers = roles.SelectMany(role => role.RoleServers.Keys)
                                       .Select(guid => Proxy.EntityManager.GetEntity<IBOServer>(this.GetUnderlyingGuid(guid)))
                                       .Where(server => server != null);
                var units = (from guid in context.SelectedEntities
                             select Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(this.GetUnderlyingGuid(guid))).Where(entity => entity != null);
                // A unit is checked through the servers of its master role, so a unit qualifies
                // only if the role hosting it has no server in backward compatibility mode.
                var unitServers = units.Select(unit => Proxy.EntityManager.GetEntity<IBORole>(this.GetUnderlyingGuid(unit.Owners.MasterRole)))
                                       .Where(role => role != null)
                                       .SelectMany(role => role.RoleServers.Keys)
                                       .Select(guid => Proxy.EntityManager.GetEntity<IBOServer>(this.GetUnderlyingGuid(guid)))
                                       .Where(server => server != null);
                // These queries are deferred, so the proxy lookups run only when the checks below
                // enumerate them.
                var servers = roleServers.Concat(unitServers);

                // Every selected entity must be a running server, role or unit; every role must be an
                // access manager; every server reached through roles or units must be out of
                // backward compatibility mode; every unit must be a Synergis unit. All holds on an
                // empty sequence, so a selection of only servers passes the role and unit checks.
                found = entities.All(entity => (entity.Type == EntityType.Server || entity.Type == EntityType.Role || entity is IBOAccessControlUnit) && entity.Running)
                    && roles.All(role => role.RoleType == RoleGuids.AccessManager)
                    && servers.All(server => !server.IsInBackwardCompatibilityMode)
                    && units.All(unit => unit.AccessControlUnitType == AccessControlUnitType.Synergis);
            }

            return found;
        }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>true if the selection was processed; otherwise, false.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if (context.SelectedEntities != null)
            {
                var entities = context.SelectedEntities;
                var roles = GetEntityGuidsByType<IBORole>(entities);
                var units = GetEntityGuidsByType<IBOAccessControlUnit>(entities);

                // Roles and units are sent as two separate tasks with different contracts; a kind
                // with no matching selection sends nothing.
                DisableSupportLogs(roles, "DisableSoftwireEngineeringLogsByAccessManager");
                DisableSupportLogs(units, "DisableSoftwireEngineeringLogsByUnits");
                
                return true;
            }

            return false;
        }

        private AccessManagerCustomTask CreateCustomTask(string contract, string payload)
        {
            // The cast assumes the builder returns an AccessManagerCustomTask for this action type
            // and throws otherwise.
            var customTask = (AccessManagerCustomTask)ActionBuilder.Build(ActionType.AccessManagerCustomTask);
            customTask.Schedule = Guids.AlwaysSchedule;
            customTask.TaskContract = contract;
            customTask.TaskPayload = payload;
            // HandledByClient is false so the task is processed server side rather than by this
            // client.
            customTask.HandledByClient = false;
            customTask.Timestamp = DateTime.UtcNow;
            customTask.SourceApplication = Proxy.ApplicationGuid;
            return customTask;
        }

        private void DisableSupportLogs(System.Collections.Generic.IEnumerable<Guid> recipients, string actionContract)
        {
            // Returns without sending anything when there are no recipients.
            if (!recipients.Any())
                return;

            // The payload is the guids joined by commas with no spaces, for example "a,b" for two
            // guids.
            var joinedGuids = string.Join(",", recipients);

            var payload = $"{joinedGuids}";
            var cmd = CreateCustomTask(actionContract, payload);
            Proxy.EventManager.SendAction(cmd);
        }

        /// <summary>
        /// Keeps only guids whose underlying entity resolves to T and returns that entity's own
        /// guid, so ids that cannot be resolved are dropped.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Guid> GetEntityGuidsByType<T>(System.Collections.Generic.IEnumerable<Guid> list) where T : class, IBOEntity
        {
            return from role in (from guid in list
                             select Proxy.EntityManager.GetEntity<T>(this.GetUnderlyingGuid(guid))
                         into role
                         where role != null
                         select role)
                    select role.EntityGuid;
        }
    }
}
