using System;
using Lantedor.AccessControl.Domain.Entities;
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The doors of the role's units, by their entity id.</summary>
    public interface IDoorRepository
    {
        /// <summary>The door of the id, without taking the repository's lock; null when the role has none.</summary>
        Door GetDoorByGuidUnsafe(Guid doorGuid);
    }
}
