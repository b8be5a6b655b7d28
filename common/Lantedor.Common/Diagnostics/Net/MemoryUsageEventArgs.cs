// Written from its callers in 054.
namespace Lantedor.Diagnostics.Net
{
    public class MemoryUsageEventArgs : System.EventArgs
    {
    }
}
