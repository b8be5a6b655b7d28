// Written from its callers in 051: a source of health statuses that an agent registers in its
// health monitoring session.
using System;

namespace Lantedor.HealthMonitoring
{
    public interface IStatusProvider : IDisposable
    {
        /// <summary>The last status raised, as its name and message (null before any).</summary>
        Tuple<string, string> LastStatus { get; }
        event EventHandler<StatusRaisedEventArgs> StatusRaised;
    }
}
