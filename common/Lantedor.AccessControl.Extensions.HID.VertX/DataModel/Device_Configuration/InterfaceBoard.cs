/*
 * Describes one board found on a gateway's chain: its id, its type, and its input, output and
 * reader counts.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>One interface board on a gateway's RS-485 chain: "type,id,inputs,outputs,readers".</summary>
    public class InterfaceBoard
    {
        public bool BoardFound { get; set; }

        public byte InterfaceID { get; set; }

        public BoardType BoardType { get; set; }

        public int InputCount { get; set; }

        public int OutputCount { get; set; }

        public int ReaderCount { get; set; }

        /// <summary>
        /// Writes the type by name, in the five-field form DiscoverInterfaces parses, so a board
        /// prints and parses back the same.
        /// </summary>
        public override string ToString()
        {
            return $"{BoardType},{InterfaceID},{InputCount},{OutputCount},{ReaderCount}";
        }
    }
}
