// Written from its implementer and callers in 037 (the Access Manager checks who owns a unit before it takes one on).
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler
{
    /// <summary>Which role owns a unit in the Directory, and taking a unit over.</summary>
    public interface ISharedUnitOwnershipManager
    {
        /// <summary>The unit's owner; null when the unit or its owner is unknown.</summary>
        Task<QueryCurrentOwnerResult> QueryCurrentOwner(Guid entityGuid);

        /// <summary>The owner of the unit with that serial number; no owner when no unit has it.</summary>
        Task<QueryCurrentOwnerResult> QueryCurrentOwner(string serialNumber);

        Task TakeOwnershipOfUnit(Guid entityGuid);
    }
}
