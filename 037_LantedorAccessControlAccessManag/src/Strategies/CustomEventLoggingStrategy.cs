using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Database.Configuration.View;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// A strategy class for determining whether a specified entity should be logged for the given Access Manager role <see cref="m_roleGuid"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Legacy code")]
    public class CustomEventLoggingStrategy
    {
        /// <summary>
        /// Set after the first query of active roles. Later calls skip the query and read only the
        /// role entities the proxy already holds.
        /// </summary>
        private bool m_alreadyQueriedAllRoles;
        private readonly IDatastoreProxy m_proxy;
        private readonly Guid m_roleGuid;
        private readonly IConfigurationSource m_configurationSource;

        private readonly HashSet<EntityType> m_entitiesOwnedByAllAccessManagers = new HashSet<EntityType>
        {
            EntityType.Door,
            EntityType.CredentialDefinition,
            EntityType.DoorReader,
            EntityType.GeneralPurposeInput,
            EntityType.GeneralPurposeOutput,
            EntityType.AccessControlZone
        };

        private readonly HashSet<EntityType> m_managedCustomEventsForType = new HashSet<EntityType>
        {
            EntityType.AccessPoint,
            EntityType.AlarmDefinition,
            EntityType.AccessControlZone,
            EntityType.CredentialDefinition,
            EntityType.GeneralPurposeOutput,
            EntityType.GeneralPurposeInput,
            EntityType.AccessControlCamera,
            EntityType.AccessControlSchedule,
            EntityType.CustomHardware,
            EntityType.DoorReader
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEventLoggingStrategy"/> class.
        /// </summary>
        /// <param name="roleGuid">The role GUID.</param>
        /// <param name="configurationSource">The configuration source.</param>
        /// <param name="proxy">The datastore proxy.</param>
        public CustomEventLoggingStrategy(Guid roleGuid, IConfigurationSource configurationSource, IDatastoreProxy proxy)
        {
            m_roleGuid = roleGuid;
            m_proxy = proxy;
            m_configurationSource = configurationSource;
        }

        /// <summary>
        /// Determines whether the custom event for the specified entity should be logged.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        ///   <c>true</c> if the custom even should be logged; otherwise false.
        /// </returns>
        public bool ShouldLogCustomEventForEntity(IBOEntity entity)
        {
            // Door is in the shared set but not in this one, so custom events on doors are never
            // logged by this strategy.
            if (!m_managedCustomEventsForType.Contains(entity.Type))
            {
                return false;
            }

            // Every Access Manager owns these types, so only one role should log them: the
            // configured master role, or the started Access Manager with the smallest GUID.
            if (m_entitiesOwnedByAllAccessManagers.Contains(entity.Type))
            {
                var runningAccessManagers = GetRunningAccessManagersOnSystem();

                // Each role sorts the same set of GUIDs, so every running role agrees on which one
                // comes first.
                Array.Sort(runningAccessManagers); // Always sort the array in ascending order.

                var masterRole = m_configurationSource.GeneralConfig.CustomEventMasterRole;
                if (runningAccessManagers.Contains(masterRole))
                {
                    return masterRole == m_roleGuid;
                }

                return runningAccessManagers.FirstOrDefault() == m_roleGuid; // Return true if this role is the first in the sorted array of running roles.
            }

            return true;
        }

        private Guid[] GetRunningAccessManagersOnSystem()
        {
            // Only query for the roles once.
            if (!m_alreadyQueriedAllRoles)
            {
                var query = new EntityPageQuery();
                query.EntityTypes.Add(EntityType.Role, new byte[0]);
                query.ValidFlag = ValidFlags.OnlyActive;
                m_proxy.EntityManager.ExecuteEntityQuery(query);
                m_alreadyQueriedAllRoles = true;
            }

            var roles = m_proxy.AllEntitiesOfType(EntityType.Role).BOEntityOfType<IBORole>(m_proxy, true, false);
            // Stopped Access Managers and roles of other types never count as candidates.
            var accessManagerGuids = roles.Where(boRole => boRole.RoleType == RoleGuids.AccessManager && boRole.RunningState == RunningState.Started)
                                                    .Select(boRole => boRole.EntityGuid)
                                                    .ToArray();
            return accessManagerGuids;
        }
    }
}
