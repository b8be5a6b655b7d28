/*
 * An immutable request naming the unit to synchronize and its operation type;
 * VertXWorkflowOfflineSync treats only All as a full run and sends the card database only then.
 */
using System;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>The synchronization the Access Manager asks of a unit.</summary>
    public class OfflineSynchronizationInfo : IOfflineSynchronizationInfo
    {
        public OfflineSynchronizationInfo(Guid unitGuid, OfflineSynchronizationOperationType operationType)
        {
            UnitGuid = unitGuid;
            OperationType = operationType;
        }

        public Guid UnitGuid { get; private set; }

        public OfflineSynchronizationOperationType OperationType { get; private set; }
    }
}
