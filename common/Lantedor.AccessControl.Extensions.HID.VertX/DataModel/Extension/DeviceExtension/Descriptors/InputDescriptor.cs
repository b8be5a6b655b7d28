using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>One input of an interface board.</summary>
    public class InputDescriptor : DeviceDescriptor, IInput
    {
        public InputDescriptor(string deviceSerial, byte interfaceId, int index)
        {
            DeviceSerial = deviceSerial;
            InterfaceID = interfaceId;
            Index = index;
            UniqueID = "Input_" + interfaceId + "_" + index;
        }

        public byte InterfaceID { get; private set; }

        public int Index { get; private set; }

        /// <summary>As the device's XML gives it (its NormallyOpen attribute); false when it does not.</summary>
        public bool NormallyOpen { get; set; }

        public ESupervisedInput Supervised { get; set; }

        /// <summary>The input's index on its board, as 039's input editor names it.</summary>
        public int InputID => Index;

        /// <summary>The board the input is on, as the first part of the device's UniqueID names it (039's VertX input editor); Unknown when it names none.</summary>
        public BoardType Board { get; set; }
    }
}
