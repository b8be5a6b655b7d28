using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The elevators of the role's units, by their entity id.</summary>
    public interface IElevatorRepository
    {
        /// <summary>The elevator of the id, without taking the repository's lock; null when the role has none.</summary>
        Elevator GetElevatorByGuidUnsafe(Guid guid);
    }
}
