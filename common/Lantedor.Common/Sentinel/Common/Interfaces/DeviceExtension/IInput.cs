namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>An input that a unit reports.</summary>
    public interface IInput
    {
        string UniqueID { get; }
    }
}
