namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses
{
    /// <summary>The state a board reports.</summary>
    public enum EDeviceState
    {
        Online = 0,
        Offline = 1,
        Unknown = 2,
    }
}
