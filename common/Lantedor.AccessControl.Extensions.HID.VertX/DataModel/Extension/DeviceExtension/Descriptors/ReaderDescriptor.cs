using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>One reader port of a board: the unit's MAC, the interface and the reader's address on it.</summary>
    public class ReaderDescriptor : DeviceDescriptor, IReader
    {
        public ReaderDescriptor(string physicalAddress, byte interfaceId, int address, BoardType boardType)
        {
            DeviceSerial = physicalAddress;
            InterfaceID = interfaceId;
            Address = address;
            BoardType = boardType;
            UniqueID = boardType + "_" + interfaceId + "_" + address;
        }

        public byte InterfaceID { get; private set; }

        public int Address { get; private set; }

        public BoardType BoardType { get; private set; }

        public string SpecificXmlInfo { get; set; }

        /// <summary>A VertX reader has no settings XML of an interface's maker (039's SMC reader editor).</summary>
        public System.Type GetXmlType(Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType interfaceType) => null;

        /// <summary>
        /// A relay of the reader's own board for a door with one reader; any relay of the reader's unit for a door with two
        /// (the two readers' boards may differ). The checkout gives no finer wiring of readers to relays.
        /// </summary>
        public bool IsPreferredDoorLock(IOutput doorLock, bool hasTwoReaders)
        {
            var output = doorLock as OutputDescriptor;
            if (output == null || output.DeviceSerial != DeviceSerial)
                return false;
            return hasTwoReaders || output.InterfaceID == InterfaceID;
        }
    }
}
