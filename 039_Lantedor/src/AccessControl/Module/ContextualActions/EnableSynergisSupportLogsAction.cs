/*
 * Offers an action that asks Access Manager roles and access control units to turn on support
 * logs. CanExecute resolves the selection as generic entities, roles and units, and also gathers
 * the servers hosting the selected roles and the master roles of the selected units. It enables
 * the action only when every check passes. Execute splits the selection into role guids and unit
 * guids and sends one AccessManagerCustomTask per non-empty group, each with its own task contract
 * and a payload of guids plus a duration.
 */
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityQuery;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AccessManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Contextual action that enables support logs on access managers and access control units.
    /// </summary>
    [ContextualAction(290, "{4E3DF5F0-C25C-491F-816B-F9CE1B529A8E}")]
    public sealed class EnableSynergisSupportLogsAction : CommonTaskContextualAction
    {
        #region Properties

        /// <inheritdoc/>
        public override Guid Id => new Guid("{B9374C8D-0883-4281-B552-5A213EA39EC5}");


        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableSynergisSupportLogsAction"/> class.
        /// </summary>
        public EnableSynergisSupportLogsAction() : base()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Both_16);
            Name = TLanguage.GetString(67121456);
        }

        #endregion
        #region Public methods

        /// <inheritdoc/>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }
            
            bool result = false;

            // Unlike single-entity actions, any number of selected entities is accepted, as long
            // as there is at least one and the proxy exists.
            if (context.SelectedEntities != null && context.SelectedEntities.Any() && Proxy != null)
            {
                // Each selected guid is mapped through GetUnderlyingGuid before lookup, and guids
                // that do not resolve are dropped; these LINQ queries are deferred, so lookups run
                // when the All checks enumerate them.
                IEnumerable<IBOEntity> entityList = context.SelectedEntities.Select(guid => Proxy.EntityManager.GetEntity<IBOEntity>(GetUnderlyingGuid(guid))).Where(entity => entity != null);
                IEnumerable<IBORole> roleList     = context.SelectedEntities.Select(guid => Proxy.EntityManager.GetEntity<IBORole>(GetUnderlyingGuid(guid))).Where(entity => entity != null);
                // The servers checked are the keys of RoleServers for each selected role.
                IEnumerable<IBOServer> serverList = roleList.SelectMany(role => role.RoleServers.Keys).Select(guid => Proxy.EntityManager.GetEntity<IBOServer>(GetUnderlyingGuid(guid))).Where(server => server != null);

                IEnumerable<IBOAccessControlUnit> unitList = context.SelectedEntities.Select(guid => Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(GetUnderlyingGuid(guid))).Where(entity => entity != null);
                // Like the other lookups, the master role of a unit is null-filtered before
                // RoleServers is read.
                IEnumerable<IBOServer> unitServer = unitList.Select(unit => unit.Owners.MasterRole).Select(guid => Proxy.EntityManager.GetEntity<IBORole>(GetUnderlyingGuid(guid))).Where(role => role != null)
                            .SelectMany(role => role.RoleServers.Keys).Select(guid => Proxy.EntityManager.GetEntity<IBOServer>(GetUnderlyingGuid(guid))).Where(server => server != null);

                // Every resolved entity must be a role or an access control unit, and it must be
                // running.
                bool entityCanExecute = entityList.All(entity => (entity.Type == EntityType.Role || entity.Type == EntityType.AccessControlUnit) && entity.Running);
                // Every selected role must have the Access Manager role type.
                bool roleCanExecute = roleList.All(role => role.RoleType == RoleGuids.AccessManager);
                // Servers of selected roles and of the units' master roles are checked together;
                // none may be in backward compatibility mode.
                bool serverCanExecute = serverList.Concat(unitServer).All(server => !server.IsInBackwardCompatibilityMode);
                bool unitCanExecute = unitList.All(unit => unit.AccessControlUnitType == Synergis.Common.Config.Enumerations.AccessControlUnitType.Axis);

                // All returns true on an empty sequence, so an empty list never blocks. For
                // example, selecting one running Access Manager role leaves unitList empty and
                // unitCanExecute true, and the result then depends on that role's servers.
                result = entityCanExecute && roleCanExecute && serverCanExecute && unitCanExecute;
            }

            return result;
        }

        /// <inheritdoc/>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if (context.SelectedEntities != null)
            {
                // Execute does not repeat the CanExecute checks; it only filters the selection by
                // entity type.
                var list = context.SelectedEntities;

                IEnumerable<Guid> roleGuids = GetEntityGuidsByType<IBORole>(list);
                IEnumerable<Guid> unitGuids = GetEntityGuidsByType<IBOAccessControlUnit>(list);

                string duration = "0";

                // A mixed selection of roles and units sends two tasks, one for each contract.
                EnableSupportLogs(roleGuids, "EnableSoftwireEngineeringLogsByAccessManager", duration);
                EnableSupportLogs(unitGuids, "EnableSoftwireEngineeringLogsByUnits", duration);

                return true;
            }

            return false;
        }

        #endregion
        #region Private methods

        private void EnableSupportLogs(IEnumerable<Guid> recipients, string actionContract, string duration)
        {
            // An empty group sends nothing, so a selection of only roles produces no unit task.
            if (!recipients.Any())
            {
                return;
            }
            
            // The payload is the comma-joined guids, then a bar, then the duration. For example,
            // two unit guids A and B with duration 0 give "A,B|0".
            string restartRequestString = string.Join(",", recipients) + "|" + duration;
            AccessManagerCustomTask disableTask = CreateCustomTask(actionContract, restartRequestString);

            Proxy.EventManager.SendAction(disableTask);            
        }

        private AccessManagerCustomTask CreateCustomTask(string contract, string payload)
        {
            // The built action is cast directly to AccessManagerCustomTask. It then gets the
            // always schedule, is marked not handled by the client, and is stamped with the
            // current UTC time and this application's guid.
            AccessManagerCustomTask newTask = (AccessManagerCustomTask)ActionBuilder.Build(ActionType.AccessManagerCustomTask);
            newTask.Schedule = Guids.AlwaysSchedule;
            newTask.TaskContract = contract;
            newTask.TaskPayload = payload;
            newTask.HandledByClient = false;
            newTask.Timestamp = DateTime.UtcNow;
            newTask.SourceApplication = Proxy.ApplicationGuid;

            return newTask;
        }

        private IEnumerable<Guid> GetEntityGuidsByType<T>(IEnumerable<Guid> list) where T : class, IBOEntity
        {
            // The guid returned is the resolved entity's EntityGuid, not the selected guid. The
            // sequence is lazy, so Any and string.Join in EnableSupportLogs each repeat the
            // lookups.
            return list.Select(guid => Proxy.EntityManager.GetEntity<T>(GetUnderlyingGuid(guid))).Where(role => role != null).Select(role => role.EntityGuid);
        }


        #endregion
    }
}
