namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>What the inputs, outputs and readers of a unit have in common: the unit they belong to and their id on it.</summary>
    public abstract class DeviceDescriptor : Lantedor.Sentinel.Common.Interfaces.DeviceExtension.IDeviceExtensionDevice
    {
        /// <summary>The serial number of the unit that holds the device.</summary>
        public string DeviceSerial { get; set; }

        /// <summary>"BoardType_interface_index", unique on the unit.</summary>
        public string UniqueID { get; set; }
    }
}
