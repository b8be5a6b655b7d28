using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A device (input, output, reader) and the unit it belongs to.</summary>
    public class DeviceReference
    {
        public DeviceReference(Guid deviceGuid, Guid unitGuid)
        {
            DeviceGuid = deviceGuid;
            UnitGuid = unitGuid;
        }

        public Guid DeviceGuid { get; }
        public Guid UnitGuid { get; }
    }
}
