/*
 * Finds and changes which role owns an access control unit, for the role whose guid is injected
 * under the Unity name "Role". QueryCurrentOwner by guid reads the unit and its master role
 * straight from the entity manager. It returns the role's name and guid, plus the unit's Running
 * flag as the owner's view of its health. The overload that takes a serial number first runs an
 * entity query and then hands the first match to the guid overload. TakeOwnershipOfUnit queues an
 * edit through the entity updater, which replaces the unit's Synergis owner with this role.
 */
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// Implementation of the ISharedUnitOwnershipManager for a role.
    /// </summary>
    public class RoleSharedUnitOwnership : ISharedUnitOwnershipManager
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly IProxyEntityUpdaterService m_proxyentityUpdater;
        private readonly Guid m_roleGuid;

        /// <summary>
        /// The [Dependency("Role")] attribute makes Unity resolve roleGuid from the registration
        /// named "Role", not from an unnamed Guid.
        /// </summary>
        public RoleSharedUnitOwnership(IDatastoreProxy proxy,
                                       IProxyEntityUpdaterService proxyentityUpdater,
                                       [Dependency("Role")] Guid roleGuid)
        {
            m_proxy = proxy;
            m_proxyentityUpdater = proxyentityUpdater;
            m_roleGuid = roleGuid;
        }

        /// <summary>
        /// Query the current owner for a unit
        /// </summary>
        public Task<QueryCurrentOwnerResult> QueryCurrentOwner(Guid entityGuid)
        {
            IBOAccessControlUnit unit = m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(entityGuid);
            // A guid that does not resolve to an access control unit completes with a null result
            // rather than throwing.
            if (unit == null)
                return Task.FromResult<QueryCurrentOwnerResult>(null);

            // The owner is the entity named by unit.Owners.MasterRole. If it does not resolve to a
            // role, the result is also null, so callers cannot tell an unknown unit from an
            // unknown owner.
            IBORole owner = m_proxy.EntityManager.GetEntity<IBORole>(unit.Owners.MasterRole);
            if (owner == null)
                return Task.FromResult<QueryCurrentOwnerResult>(null);

            return Task.FromResult(new QueryCurrentOwnerResult()
            {
                FriendlyName = owner.Name,
                OwnerThinksUnitIsHealthy = unit.Running,
                OwnerGuid = owner.EntityGuid
            });
        }

        /// <summary>
        /// Query the current owner for a unit
        /// </summary>
        public async Task<QueryCurrentOwnerResult> QueryCurrentOwner(string serialNumber)
        {
            var accessControlQuery = new AccessControlUnitPageQuery();
            accessControlQuery.SerialNumbers.Add(serialNumber);

            var result = await m_proxy.EntityManager
                               .EntityQueryAsync(accessControlQuery);

            // When no unit matches, the result is an empty QueryCurrentOwnerResult, not null, so
            // callers of both overloads must handle both outcomes.
            if (result.ResultCount == 0)
                return new QueryCurrentOwnerResult();

            // With several matches, only the first result is used. The guid overload may still
            // complete with null if that unit or its owner is not found.
            return await QueryCurrentOwner(result.Results.First());
        }

        /// <summary>
        /// Takes ownership of a unit.  This simply changes the owner in the config store
        /// </summary>
        public Task TakeOwnershipOfUnit(Guid entityGuid)
        {
            // The unit is fetched when this method is called, but it is edited later, inside the
            // updater's work item.
            var boUnit = m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(entityGuid);
            return m_proxyentityUpdater.QueueWorkItemAndWaitAsync("StealUnit: set as owner",
                                                                  cancellation =>
                                                                  {
                                                                      using (boUnit.Edit())
                                                                      {
                                                                          // The existing Synergis-type owner is removed before
                                                                          // this role is added, so the new owner replaces the
                                                                          // old one and does not sit beside it.
                                                                          boUnit.RemoveOwnerOfType(ExternalSystemType.Synergis);
                                                                          boUnit.AddOwner(new EntityOwnershipInfo(m_roleGuid,
                                                                                                                  ExternalSystemType.Synergis,
                                                                                                                  m_proxy.ApplicationGuid,
                                                                                                                  true));
                                                                      }
                                                                  });
        }

    }
}
