// Written from their callers in 049 (ConfigurationPage).
using System.ComponentModel;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>The connection side of the Directory proxy.</summary>
    public interface IConnectionHandler
    {
        /// <summary>Gets whether the proxy is logged on to a Directory.</summary>
        bool IsLoggedOn { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>Raised before the proxy logs off; a handler sets Cancel to keep the session.</summary>
    public class LoggingOffEventArgs : CancelEventArgs
    {
    }
}
