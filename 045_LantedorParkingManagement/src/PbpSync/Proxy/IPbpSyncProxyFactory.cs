using Lantedor.Diagnostics.Logging;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    /// <summary>
    /// Remember to call Open when a proxy is created.
    /// </summary>
    public interface IPbpSyncProxyFactory
    {
        /// <summary>
        /// The returned proxy is not open yet and OpenAsync has to be called.
        /// </summary>
        IPbpSyncProxy Create(ConnectionStatus connectionStatus, string hostname, int port, ILogger logger);
    }
}
