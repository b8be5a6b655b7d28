using System;
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A door of the role's units: its main unit is the one its strike is wired to.</summary>
    public class Door : IAccessPointGroup
    {
        public Door(Guid entityGuid, Guid mainUnit)
        {
            EntityGuid = entityGuid;
            MainUnit = mainUnit;
        }

        public Guid EntityGuid { get; }
        public Guid MainUnit { get; }

        /// <summary>The door's main unit; null when the role does not hold it.</summary>
        public Unit GetMainUnit(IUnitRepository unitRepository)
        {
            return MainUnit == Guid.Empty ? null : unitRepository.GetUnitByGuid(MainUnit);
        }
    }
}
