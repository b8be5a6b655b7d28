// Written from its callers in 037 (the integrity check reads the unique id of a unit's input, reader or output).
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>A device (input, reader, output) of a unit, as its extension reads it from the device's XML.</summary>
    public interface IDeviceExtensionDevice
    {
        string UniqueID { get; }
    }
}
