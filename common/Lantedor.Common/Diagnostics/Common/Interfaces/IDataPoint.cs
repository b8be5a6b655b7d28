// Written from its callers in 051 (the diagnostic tool's manifest).
namespace Lantedor.Diagnostics.Common.Interfaces
{
    /// <summary>One file a diagnostic tool collected, as its manifest lists it.</summary>
    public interface IDataPoint
    {
        string Path { get; set; }
        string Group { get; set; }
        DataType DataType { get; }
        CollectorInfo Collector { get; }
    }
}
