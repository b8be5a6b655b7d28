// Written from its callers in 037 (the Access Manager role hands itself to the services it starts).
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>Tells the services a role starts when the role stops.</summary>
    public interface IServiceLifetimeProvider
    {
        /// <summary>Completed with the time (UTC) at which the role began to stop.</summary>
        TaskCompletionSource<DateTime> Stopping { get; }
    }
}
