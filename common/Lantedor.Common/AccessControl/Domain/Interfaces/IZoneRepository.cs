using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The zones of the role's units, by their entity id.</summary>
    public interface IZoneRepository
    {
        /// <summary>The zone of the id, without taking the repository's lock; null when the role has none.</summary>
        Zone GetZoneByGuidUnsafe(Guid guid);
    }
}
