namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>How the text of a chain's discovery parsed.</summary>
    public enum InterfaceBoardParsingOutcomeCode
    {
        /// <summary>Every board read up to the end of the text (the good outcome).</summary>
        InputTerminatorNotFound = 0,
        /// <summary>A board entry could not be read.</summary>
        MalformedBoard = 1,
    }
}
