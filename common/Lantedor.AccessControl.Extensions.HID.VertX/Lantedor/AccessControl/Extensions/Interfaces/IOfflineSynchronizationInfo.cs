using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>What a unit's offline synchronization is to push.</summary>
    public interface IOfflineSynchronizationInfo
    {
        Guid UnitGuid { get; }

        OfflineSynchronizationOperationType OperationType { get; }
    }
}
