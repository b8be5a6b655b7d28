namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    /// <summary>The codes the controller's calls return.</summary>
    public enum VertXErrorCodes
    {
        NoErrorCode = 0,
        NotConnected = -1,
        NoAnswer = -2,
        Refused = -3,
    }
}
