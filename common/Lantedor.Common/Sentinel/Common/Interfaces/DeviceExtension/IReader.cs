namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>A reader that a unit reports.</summary>
    public interface IReader
    {
        string UniqueID { get; }
    }
}
