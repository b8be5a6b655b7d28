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
    public sealed class DeviceExtensionManager : IDeviceExtensionManager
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

        // Written from 039's callers (the manual unit enrolment dialog and wizard page).
        private readonly Dictionary<int, Func<IManualEnrollmentControl>> m_manualEnrollmentControls = new Dictionary<int, Func<IManualEnrollmentControl>>();

        /// <summary>Registers the control in which a unit of the extension's type is enrolled by hand.</summary>
        public void RegisterManualEnrollmentControl(int extensionType, Func<IManualEnrollmentControl> createControl)
        {
            lock (m_manualEnrollmentControls)
                m_manualEnrollmentControls[extensionType] = createControl;
        }

        public IDeviceExtensionDescriptor GetUnitDescriptor(byte unitType)
        {
            return GetDescriptor(unitType);
        }

        /// <summary>The text of an extension's own error code (039's enroller shows it after a failed enrolment): the
        /// number itself, empty for none (0); the extensions here give their codes no texts.</summary>
        public string GetDeviceSpecificErrorCode(byte unitType, int errorCode)
        {
            return errorCode == 0 ? string.Empty : errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Called by 039's device helper, device editors and door pages.
        /// <summary>The input the device's XML describes, as the extension of that type reads it; null when the type has
        /// no extension here or the XML describes no input.</summary>
        public IInput GetInput(int extensionType, string xmlData) => GetDevice<IInput>(extensionType, xmlData);

        public IReader GetReader(int extensionType, string xmlData) => GetDevice<IReader>(extensionType, xmlData);

        public IOutput GetOutput(int extensionType, string xmlData) => GetDevice<IOutput>(extensionType, xmlData);

        private T GetDevice<T>(int extensionType, string xmlData) where T : class
        {
            var descriptor = GetDescriptor(extensionType);
            if (descriptor == null || string.IsNullOrWhiteSpace(xmlData))
                return null;
            try
            {
                return descriptor.BuildDeviceFromXml(xmlData, typeof(T)) as T;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is System.Xml.XmlException || e is OverflowException)
            {
                return null;
            }
        }

        public IManualEnrollmentControl GetManualEnrollmentControl(IDeviceExtensionDescriptor descriptor)
        {
            Func<IManualEnrollmentControl> create = null;
            if (descriptor != null)
                lock (m_manualEnrollmentControls)
                    m_manualEnrollmentControls.TryGetValue(descriptor.ExtensionType, out create);
            return create == null ? null : create();
        }

    }
}
