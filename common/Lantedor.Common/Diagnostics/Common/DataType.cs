// Written from its callers in 051.
namespace Lantedor.Diagnostics.Common
{
    /// <summary>The kind of data a diagnostic tool collected.</summary>
    public enum DataType
    {
        Log,
        Incidents,
        // Named by 037 (the VertX units' file cache and temporary files).
        VertxCacheFolder,
        VertxTempFilesFolder,
    }
}
