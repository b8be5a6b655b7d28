using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The areas of the role's units, by their entity id.</summary>
    public interface IAreaRepository
    {
        /// <summary>The area of the id, without taking the repository's lock; null when the role has none.</summary>
        Area GetAreaByGuidUnsafe(Guid guid);
    }
}
