/*
 * Parses a reader port's analog answer; a missing or non-numeric value field yields 0, so a
 * reading of 0 may also mean no value came back.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses
{
    /// <summary>A reader port's analog value (answer 1017): "0;value;".</summary>
    public class ReadA2DResponse : VertXResponse
    {
        public ReadA2DResponse(string message)
            : base(message)
        {
            int value;
            CurrentADValue = Fields.Length > 1 && int.TryParse(Fields[1], out value) ? value : 0;
        }

        public int CurrentADValue { get; private set; }
    }
}
