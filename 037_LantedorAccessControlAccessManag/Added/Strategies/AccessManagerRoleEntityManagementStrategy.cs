using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>The ownership rule: which entities the role manages, and the unique ids of those it holds.</summary>
    public partial class AccessManagerRoleEntityManagementStrategy
    {
        private readonly IDictionary<Guid, Guid> m_residents = new ConcurrentDictionary<Guid, Guid>();
        private readonly ISet<Guid> m_knownUniqueIds = new HashSet<Guid>();

        public IDictionary<Guid, Guid> Residents => m_residents;

        public ISet<Guid> KnownUniqueIds => m_knownUniqueIds;

        /// <summary>
        /// An entity is managed when this role is its master role, or when a managed unit holds it
        /// (its doors, elevators, interface modules and devices), or when one of its parents is
        /// managed. Roles and applications are reached only directly (their own master role).
        /// </summary>
        private bool CanManageEntity(IBOEntity bo, HashSet<Guid> visited, bool throughRelation)
        {
            if (bo == null || !visited.Add(bo.EntityGuid))
                return false;
            if (bo.Owners != null && bo.Owners.MasterRole == m_roleEntityGuid)
                return true;
            if (throughRelation && (bo is IBORole || bo is IBOApplication))
                return false;

            var holders = m_proxy.EntityManager.GetEntityList(EntityType.AccessControlUnit).Concat(m_proxy.EntityManager.GetEntityList(EntityType.Unit))
                .Select(g => m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(g))
                .Where(unit => unit != null && unit.EntityGuid != bo.EntityGuid
                    && unit.Doors.Concat(unit.Elevators).Concat(unit.InterfaceModules).Concat(unit.Devices ?? Enumerable.Empty<Guid>()).Contains(bo.EntityGuid));
            foreach (var holder in holders.Cast<IBOEntity>()
                .Concat(bo.Parents.Select(p => m_proxy.EntityManager.GetEntity<IBOEntity>(p))))
            {
                if (CanManageEntity(holder, visited, true))
                    return true;
            }
            return false;
        }
    }
}
