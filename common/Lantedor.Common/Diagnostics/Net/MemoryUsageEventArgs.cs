// Written from its callers in 054 (the hardware information views).
namespace Lantedor.Diagnostics.Net
{
    /// <summary>The machine's memory: its total and the part used, in megabytes, and the share used.</summary>
    public class MemoryUsageEventArgs : System.EventArgs
    {
        public MemoryUsageEventArgs(double memoryTotal, double memoryUsed)
        {
            MemoryTotal = memoryTotal;
            MemoryUsed = memoryUsed;
            Usage = memoryTotal > 0 ? (int)System.Math.Round(100 * memoryUsed / memoryTotal) : 0;
        }

        public double MemoryTotal { get; }

        public double MemoryUsed { get; }

        /// <summary>The share of the memory used, in percent (0 to 100).</summary>
        public int Usage { get; }
    }
}
