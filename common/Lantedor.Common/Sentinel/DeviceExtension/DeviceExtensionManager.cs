// Written from its callers in 037 (and 039): the descriptors of the device extensions, by extension type.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>
    /// The device extensions the process knows, by the type number their units carry: each gives a
    /// new descriptor, which reads the unit's extension XML. An extension registers itself under the
    /// type number its host names (the Directory's units name it).
    /// </summary>
    public sealed class DeviceExtensionManager
    {
        private readonly Dictionary<int, Func<IDeviceExtensionDescriptor>> m_extensions = new Dictionary<int, Func<IDeviceExtensionDescriptor>>();

        public static DeviceExtensionManager Instance { get; } = new DeviceExtensionManager();

        public void Register(int extensionType, Func<IDeviceExtensionDescriptor> createDescriptor)
        {
            lock (m_extensions)
                m_extensions[extensionType] = createDescriptor;
        }

        /// <summary>A new descriptor of the extension; null when no extension has that type.</summary>
        public IDeviceExtensionDescriptor GetDescriptor(int extensionType)
        {
            Func<IDeviceExtensionDescriptor> create;
            lock (m_extensions)
                if (!m_extensions.TryGetValue(extensionType, out create))
                    return null;
            return create();
        }

        /// <summary>The descriptor of a unit, read from its extension XML; null when no extension has that type.</summary>
        public IDeviceExtensionDescriptor GetDescriptor(int extensionType, string xmlData)
        {
            var descriptor = GetDescriptor(extensionType);
            if (descriptor != null && !string.IsNullOrEmpty(xmlData))
                descriptor.XmlData = xmlData;
            return descriptor;
        }

        /// <summary>As GetDescriptor, but an unknown type throws, as does XML the descriptor cannot read.</summary>
        public IDeviceExtensionDescriptor GetDescriptorWithException(int extensionType, string xmlData)
        {
            var descriptor = GetDescriptor(extensionType, xmlData);
            if (descriptor == null)
                throw new ArgumentException("No device extension has type " + extensionType + ".", nameof(extensionType));
            return descriptor;
        }
    }
}
