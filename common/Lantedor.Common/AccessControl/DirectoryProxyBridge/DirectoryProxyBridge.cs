using System;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>Turns the Directory's entities into the domain's references.</summary>
    public static class DirectoryProxyBridge
    {
        /// <summary>The device and its unit as the Directory tells them; the unit is empty when the device is unknown.</summary>
        public static DeviceReference CreateDeviceReference(IDatastoreProxy proxy, Guid device)
        {
            var bo = proxy.EntityManager.GetEntity<IBODevice>(device);
            return new DeviceReference(device, bo?.PhysicalParent ?? Guid.Empty);
        }
    }
}
