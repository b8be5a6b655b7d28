namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>An event that the IO linker's zone mappings name by number.</summary>
    public interface IIOEventNumber
    {
        int IOEventNumber { get; }
    }
}
