namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>Something that belongs to one unit, named by its MAC address (in log lines).</summary>
    public interface IMacAddressProvider
    {
        string ShortMacAddress { get; }
    }
}
