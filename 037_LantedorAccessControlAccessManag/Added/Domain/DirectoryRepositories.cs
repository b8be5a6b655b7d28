using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Unity;

namespace Lantedor.AccessControl.Domain
{
    /// <summary>
    /// The role's units, doors, elevators, areas and zones as the Directory holds them: a unit is the
    /// role's when the role is its master role; a door or an elevator belongs to the unit that lists
    /// it (its main unit); areas and zones are those the role masters. A unit is read once and kept,
    /// with its state (its last connection, its lockdown).
    /// </summary>
    public class DirectoryRepositories : IUnitRepository, IDoorRepository, IElevatorRepository, IAreaRepository, IZoneRepository
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly Guid m_role;
        private readonly ConcurrentDictionary<Guid, Unit> m_units = new ConcurrentDictionary<Guid, Unit>();

        public DirectoryRepositories(IDatastoreProxy proxy, [Dependency("Role")] Guid role)
        {
            m_proxy = proxy;
            m_role = role;
        }

        public IEnumerable<Guid> Units => UnitEntities().Select(u => u.EntityGuid).ToList();

        public Unit GetUnitByGuid(Guid unitGuid)
        {
            var bo = m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid);
            if (bo == null || bo.Owners?.MasterRole != m_role)
                return null;
            return m_units.GetOrAdd(unitGuid, _ => new Unit(unitGuid, bo.Name,
                new UnitConfiguration { ExtensionType = (byte)bo.ExtensionType, ExtensionXml = bo.SpecificExtensionXml }, bo.TimeZone));
        }

        public Door GetDoorByGuidUnsafe(Guid doorGuid)
        {
            var unit = UnitEntities().FirstOrDefault(u => u.Doors.Contains(doorGuid));
            return unit == null ? null : new Door(doorGuid, unit.EntityGuid);
        }

        public Elevator GetElevatorByGuidUnsafe(Guid guid)
        {
            return UnitEntities().Any(u => u.Elevators.Contains(guid)) ? new Elevator(guid) : null;
        }

        public Area GetAreaByGuidUnsafe(Guid guid)
        {
            return Mastered(guid, EntityType.Area) ? new Area(guid) : null;
        }

        public Zone GetZoneByGuidUnsafe(Guid guid)
        {
            return Mastered(guid, EntityType.AccessZone) ? new Zone(guid) : null;
        }

        /// <summary>The unit's doors in their order on the unit (door n is wired to the unit's strike output n).</summary>
        public IList<Guid> DoorsOf(Guid unitGuid)
        {
            return m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid)?.Doors.ToList() ?? new List<Guid>();
        }

        private bool Mastered(Guid guid, EntityType type)
        {
            var bo = m_proxy.EntityManager.GetEntity<IBOEntity>(guid);
            return bo != null && bo.Type == type && bo.Owners?.MasterRole == m_role;
        }

        private IEnumerable<IBOAccessControlUnit> UnitEntities()
        {
            return m_proxy.EntityManager.GetEntityList(EntityType.Unit).Concat(m_proxy.EntityManager.GetEntityList(EntityType.AccessControlUnit))
                .Distinct()
                .Select(g => m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(g))
                .Where(u => u != null && u.Owners?.MasterRole == m_role);
        }
    }
}
