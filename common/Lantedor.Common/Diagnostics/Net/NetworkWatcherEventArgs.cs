// Written from its callers in 054.
namespace Lantedor.Diagnostics.Net
{
    public class NetworkWatcherEventArgs : System.EventArgs
    {
    }
}
