using System;
using System.Threading.Tasks;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// When the role stops, the units' connections are to be cut (they reconnect to the role that
    /// takes over): it tells when that moment comes, the unit management cutting them.
    /// </summary>
    public class CloseTcpConnectionsOnDisconnectionService
    {
        private readonly IServiceLifetimeProvider m_lifetime;
        private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(CloseTcpConnectionsOnDisconnectionService));

        public CloseTcpConnectionsOnDisconnectionService(IServiceLifetimeProvider lifetime)
        {
            m_lifetime = lifetime;
        }

        /// <summary>Raised once, with the time the role began stopping.</summary>
        public event Action<DateTime> ConnectionsToBeCut;

        public void Start()
        {
            m_lifetime.Stopping.Task.ContinueWith(t =>
            {
                m_logger.TraceInformation("Role stopping at {0}: the units' connections are cut", t.Result);
                ConnectionsToBeCut?.Invoke(t.Result);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }
}
