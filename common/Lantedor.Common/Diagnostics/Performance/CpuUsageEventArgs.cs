// Written from its callers in 054.
namespace Lantedor.Diagnostics.Performance
{
    public class CpuUsageEventArgs : System.EventArgs
    {
        public CpuUsageEventArgs(int usage)
        {
            Usage = usage;
        }

        /// <summary>The CPU usage measured, in percent of all processors (0 to 100).</summary>
        public int Usage { get; }
    }
}
