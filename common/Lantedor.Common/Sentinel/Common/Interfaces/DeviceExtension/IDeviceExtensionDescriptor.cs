namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>The description of a unit that a device extension drives.</summary>
    public interface IDeviceExtensionDescriptor
    {
        string UniqueID { get; }

        string XmlData { get; set; }

        // Read by the Access Manager's connection acceptance (037).
        string SerialNumber { get; }
        /// <summary>The port the unit answers discovery on; 0 when it is not discovered.</summary>
        int DiscoveryPort { get; }
    }
}
