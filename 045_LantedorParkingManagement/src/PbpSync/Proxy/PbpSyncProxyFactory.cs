/*
 * Picks a Pay-By-Plate sync proxy from the connection status. Disconnected gets a proxy built from
 * host and port. Connected gets an unopened WCF proxy that needs OpenAsync. Any other status gets
 * a proxy that reports every permit hit as valid.
 */
using Lantedor.Diagnostics.Logging;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    public class PbpSyncProxyFactory : IPbpSyncProxyFactory
    {
        #region Public Methods

        public IPbpSyncProxy Create(ConnectionStatus connectionStatus, string hostname, int port, ILogger logger)
        {
            switch (connectionStatus)
            {
                case ConnectionStatus.Disconnected:
                    return new DisconnectedPbpSyncProxy(hostname, port);

                case ConnectionStatus.Connected:
                    return new PbpSyncProxy(logger, hostname, port);

                default:
                    return new UnknownPbpSyncProxy();
            }
        }

        #endregion
    }
}
