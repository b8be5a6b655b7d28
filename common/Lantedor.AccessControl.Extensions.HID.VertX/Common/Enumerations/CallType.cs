namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    /// <summary>Whether a controller call waits for its answer.</summary>
    public enum CallType
    {
        Synchronous,
        Asynchronous,
    }
}
