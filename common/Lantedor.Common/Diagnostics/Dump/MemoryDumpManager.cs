// Written from its callers in 051 (the archiver agent declares one; no member of it is called there).
namespace Lantedor.Diagnostics.Dump
{
    /// <summary>Makes the periodic memory dumps of a process.</summary>
    public sealed class MemoryDumpManager
    {
    }
}
