using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Role.DataLayer;
using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to retrieve all necessary configuration to manage agents.
    /// </summary>
    public interface IAgentConfigurationProvider
    {
        /// <summary>
        /// Occurs when a Lantedor Server entity has been modified.
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<LantedorServer>> LantedorServerUpdated;
    }
}
