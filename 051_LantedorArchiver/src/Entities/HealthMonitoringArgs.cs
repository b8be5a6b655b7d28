// Written from its callers (IArchiverAgent, ArchiverAgent, ArchiverAgentBridge).
using Lantedor.Archiver.Common.HeathMonitoring;

namespace Lantedor.Archiver.Entities
{
    /// <summary>A health message the agent sends its role.</summary>
    public class HealthMonitoringArgs : System.EventArgs
    {
        public HealthMonitoringArgs(HealthMessage message)
        {
            Message = message;
        }

        public HealthMessage Message { get; private set; }
    }
}
