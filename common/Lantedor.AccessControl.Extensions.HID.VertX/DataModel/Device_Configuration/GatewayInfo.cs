/*
 * Picks the MAC address, IP address, model and firmware out of the split fields of a gateway's
 * reply. The host IP, state and date are ignored.
 */
using System;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>What a gateway tells of itself (message 0079): "MAC;IP;host IP;state;model;firmware;date;".</summary>
    public class GatewayInfo
    {
        public GatewayInfo(string[] fields)
        {
            // The array must have at least six fields, or indexing throws.
            MacAddress = fields[0];
            IPAddress = fields[1];
            Model = fields[4];
            FirmwareVersion = fields[5];
            BoardType type;
            // Matches the model to a board type by name, ignoring case. An unknown model gives
            // BoardType.Unknown.
            BoardType = Enum.TryParse(Model, true, out type) ? type : BoardType.Unknown;
        }

        public string MacAddress { get; private set; }

        public string IPAddress { get; private set; }

        public string Model { get; private set; }

        public string FirmwareVersion { get; private set; }

        public BoardType BoardType { get; private set; }
    }
}
