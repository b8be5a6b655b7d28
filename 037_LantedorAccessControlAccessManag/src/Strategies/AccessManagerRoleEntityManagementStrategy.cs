using System;
using System.Collections.Generic;
using System.Linq;
using static Lantedor.AccessControl.DirectoryProxyBridge.Helpers;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// This interface set the logic of which entities belongs to this role and not to other role's
    /// </summary>
    public partial class AccessManagerRoleEntityManagementStrategy : IEntityOwnershipStrategy, IEntityOwnershipTakeover
    {
        /// <summary>
        /// Datastore access
        /// </summary>
        private readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// The current role guid
        /// </summary>
        private readonly Guid m_roleEntityGuid;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// Constructor. <see cref="AccessManagerRoleEntityManagementStrategy"/>
        /// </summary>
        public AccessManagerRoleEntityManagementStrategy(IDatastoreProxy proxy, [Dependency("Role")] Guid roleEntityGuid)
        {
            // The role guid is assigned before the takeover call below, because that call filters
            // children by it.
            m_roleEntityGuid = roleEntityGuid;
            m_proxy = proxy;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            // Take the application mastership of the role's children mastered by another application
            CheckForFailoverDevicesWeNowOwn();
        }

        /// <summary>
        /// Determines whether the specified entity is managed by this role.
        /// </summary>
        /// <param name="entityGuid">Entity guid</param>
        /// <returns>true if entity is owned by this strategy</returns>
        public bool IsManagedEntity(Guid entityGuid)
        {
            // An empty guid never resolves to an entity, so it is rejected without a datastore
            // lookup.
            if (entityGuid == Guid.Empty)
            {
                return false;
            }

            var bo = m_proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (bo == null)
            {
                return false;
            }
            // Starts with an empty visited set, so a cycle among related entities cannot recurse
            // forever.
            return CanManageEntity(bo, new HashSet<Guid>(), false);
        }

        /// <summary>
        /// Returns the flags to know if a certain entity is managed.
        /// </summary>
        public ValidFlags GetFlagsToKnowIfManaged(EntityType entityType)
        {
            // Types not listed return None, meaning no extra data is requested to decide
            // ownership.
            switch (entityType)
            {
                case EntityType.AccessPoint:
                case EntityType.Door:
                case EntityType.Elevator:
                    return ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData;

                case EntityType.Area:
                    return ValidFlags.Basic | ValidFlags.ModificationTime;

                case EntityType.Cardholder:
                case EntityType.Credential:
                case EntityType.Visitor:
                    return ValidFlags.Basic | ValidFlags.ModificationTime;

                case EntityType.Reader:
                    return ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.FetchedNumbers;

                case EntityType.Schedule:
                case EntityType.AccessControlUnit:
                case EntityType.CardholderGroup:
                case EntityType.AccessRule:
                case EntityType.CardFormat:
                case EntityType.Partition:
                    return ValidFlags.Basic;

                default:
                    return ValidFlags.None;
            }
        }

        /// <summary>
        /// Takes the application mastership of the entities mastered by this role but by another application.
        /// </summary>
        /// <param name="entities">Entities to verify mastership</param>
        /// <returns>List of entities that should be use be the caller</returns>
        public IEnumerable<Guid> BecomeMasterApplicationIfRequired(IEnumerable<Guid> entities)
        {
            var me = m_proxy.ApplicationGuid;
            // Keeps only entities whose master role is this role but whose master application is
            // another one; entities of other roles are never touched.
            var childrenToUpdateOwnership =
                entities.BOEntityOfType<IBOEntity>(m_proxy, true, false)
                    .Where(bo => bo.Owners.MasterRole == m_roleEntityGuid && bo.Owners.MasterApplication != me).ToList();


            // Do we need to update application?
            if (childrenToUpdateOwnership.Any())
            {
                m_logger.TraceDebug("Need to update application guid of {0} {1}",
                    childrenToUpdateOwnership.Count, childrenToUpdateOwnership.Count > 1 ? "children" : "child");
                // The owner update is queued and waited for, so the returned guids already point
                // at this application when the caller uses them.
                m_proxy.EntityManager.QueueAndWaitUpdateWorkItem(
                    () =>
                    {
                        foreach (var child in childrenToUpdateOwnership)
                        {
                            child.UpdateOwner(m_roleEntityGuid, me, true);
                        }
                    });

                // The datastore save is queued without waiting; its result is only traced, so a
                // failed save is not reported to the caller.
                m_proxy.EntityManager.QueueUpdateWorkItem(() =>
                    {
                        var r = m_proxy.EntityManager.SafeUpdateDS();
                        m_logger.Debug?.Trace("Update application guid SafeUpdateDS result: {0}", r);
                    });
            }

            // Lazy projection over the materialized list, so enumerating it again issues no new
            // queries.
            return childrenToUpdateOwnership.Select(bo => bo.EntityGuid);
        }

        private IEnumerable<Guid> CheckForFailoverDevicesWeNowOwn()
        {
            var role = m_proxy.EntityManager.GetEntity<IBORole>(m_roleEntityGuid);
            if (role == null)
            {
                // FailFast ends the process at once, so the dereference of role below never runs
                // with null.
                Environment.FailFast("Role doesn't exist!");
            }

            // The filter is lazy and the constructor discards the result, so only the ownership
            // update in BecomeMasterApplicationIfRequired takes effect.
            return BecomeMasterApplicationIfRequired(role.Children).Where(guidEntity =>
            {
                var bo = m_proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
                return bo is IBOAccessControlUnit;
            });
        }

        /// <summary>
        /// Check if is local
        /// </summary>
        private bool IsLocal(IBOEntity entity)
        {
            // An entity is local only when both its master role and its master application match
            // this process.
            if (entity == null)
            {
                return false;
            }

            // Is role master?
            if (entity.Owners.MasterRole != m_roleEntityGuid)
            {
                return false;
            }

            // Is application master?
            if (entity.Owners.MasterApplication != m_proxy.ApplicationGuid)
            {
                return false;
            }

            return true;
        }
    }
}
