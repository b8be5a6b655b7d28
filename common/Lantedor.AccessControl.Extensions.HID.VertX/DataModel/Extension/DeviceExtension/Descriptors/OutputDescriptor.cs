using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>One output (relay) of an interface board.</summary>
    public class OutputDescriptor : DeviceDescriptor, IOutput
    {
        public OutputDescriptor(string deviceSerial, byte interfaceId, int index)
        {
            DeviceSerial = deviceSerial;
            InterfaceID = interfaceId;
            Index = index;
            UniqueID = "Output_" + interfaceId + "_" + index;
        }

        public byte InterfaceID { get; private set; }

        public int Index { get; private set; }

        /// <summary>A VertX output has no maker-specific settings: null unless set.</summary>
        public string SpecificXmlInfo { get; set; }
    }
}
