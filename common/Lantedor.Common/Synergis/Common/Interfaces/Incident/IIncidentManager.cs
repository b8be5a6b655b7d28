// Written from its callers in 054 (Proxy.IncidentManager.GetIncident): the Directory connection's incidents.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public interface IIncidentManager
    {
        /// <summary>The incident of this id, or null when there is none.</summary>
        IIncident GetIncident(Guid incident);
    }
}
