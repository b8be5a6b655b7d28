using System;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>Where a unit extension reports what happens on its unit (the Access Manager's unit management listens).</summary>
    public interface IOutPortOfExtensionEvents
    {
        /// <summary>An event the unit raised (access, door, input), live.</summary>
        void OnUnitEvent(Guid? unitGuid, EventLogMessage message);

        void OnUnitDisconnected(Guid? unitGuid, string reason);

        void OnDescriptorUpdated(Guid? unitGuid, string xmlData);

        void OnFirmwareUpgrade(Guid? unitGuid, string state, DateTime timestampUtc, string details);

        void OnOfflineSynchronizationRequested(Guid? unitGuid, OfflineSynchronizationOperationType type);
    }
}
