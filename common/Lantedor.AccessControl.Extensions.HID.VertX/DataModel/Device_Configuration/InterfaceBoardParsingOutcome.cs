/*
 * Pairs a code with a message, both fixed at construction, to tell how parsing a chain's discovery
 * text ended.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>The outcome of parsing a chain's discovery text.</summary>
    public class InterfaceBoardParsingOutcome
    {
        public InterfaceBoardParsingOutcome(InterfaceBoardParsingOutcomeCode code, string message)
        {
            Code = code;
            Message = message;
        }

        public InterfaceBoardParsingOutcomeCode Code { get; private set; }

        public string Message { get; private set; }
    }
}
