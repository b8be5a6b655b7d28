// Written from its callers in 054.
namespace Lantedor.Diagnostics.Performance
{
    public class CpuUsageEventArgs : System.EventArgs
    {
    }
}
