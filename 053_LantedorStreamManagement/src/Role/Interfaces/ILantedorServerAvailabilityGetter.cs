using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Provides interface to know if a Lantedor Server is available
    /// </summary>
    public interface ILantedorServerAvailabilityGetter
    {
        /// <summary>
        /// Get number of unavailable Lantedor Server
        /// </summary>
        int UnavailableLantedorServerCount { get; }

        /// <summary>
        /// Get list of unavailable Servers
        /// </summary>
        IEnumerable<Guid> UnavailableLantedorServers { get; }

        /// <summary>
        /// Gets whether Lantedor Server is available.
        /// </summary>
        /// <param name="lantedorServerId">Id of Lantedor Server</param>
        bool IsAvailable(Guid lantedorServerId);
    }
}
