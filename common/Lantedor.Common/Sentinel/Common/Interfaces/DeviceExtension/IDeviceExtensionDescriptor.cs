namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>The description of a unit that a device extension drives.</summary>
    public interface IDeviceExtensionDescriptor
    {
        string UniqueID { get; }

        string XmlData { get; set; }
    }
}
