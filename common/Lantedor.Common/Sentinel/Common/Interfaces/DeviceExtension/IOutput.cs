namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>An output that a unit reports.</summary>
    public interface IOutput
    {
        string UniqueID { get; }
    }
}
