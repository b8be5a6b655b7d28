/*
 * Parses a board's input answer into a device state and one active flag per input, and tolerates
 * answers with missing fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses
{
    /// <summary>A board's inputs (answer 1095): "0;state;00 01 00 ...;", one byte an input, 01 when active.</summary>
    public class InputStatusResponse : VertXResponse
    {
        public InputStatusResponse(string message)
            : base(message)
        {
            int state;
            // A missing or non-numeric state field gives Unknown.
            DeviceState = Fields.Length > 1 && int.TryParse(Fields[1], out state) ? (EDeviceState)state : EDeviceState.Unknown;
            // Any byte but "00" counts as active, so "00 01 FF" gives false, true, true; a missing
            // field gives an empty list.
            Inputs = Fields.Length > 2 ? Fields[2].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(b => b != "00").ToList() : new List<bool>();
        }

        public EDeviceState DeviceState { get; private set; }

        public IList<bool> Inputs { get; private set; }
    }
}
