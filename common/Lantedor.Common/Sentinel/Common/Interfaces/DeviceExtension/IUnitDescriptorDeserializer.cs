// Written from its callers in 039 (the add access-control unit wizard reads the descriptor of each unit type its
// Access Manager supports through it): what gives the descriptor of a unit type; the device extension manager does.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IUnitDescriptorDeserializer
    {
        /// <summary>The descriptor of the unit type given; null when no extension of this client drives it.</summary>
        IDeviceExtensionDescriptor GetUnitDescriptor(byte unitType);
    }
}
