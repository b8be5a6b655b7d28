namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension
{
    /// <summary>The state of a zone that the IO linker's events tell.</summary>
    public enum ZoneState
    {
        Unknown,
        Normal,
        Active,
        Trouble,
        Armed,
        Disarmed,
    }
}
