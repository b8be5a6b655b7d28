// The proxy's members 054's archive transfer service calls.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>Raised before the proxy logs off; a handler may cancel the logoff.</summary>
        event EventHandler<LoggingOffEventArgs> LoggingOff;
    }
}
