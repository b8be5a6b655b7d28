using System;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.EventArgs;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Provides an interface for stream configuration provider.
    /// </summary>
    public interface IStreamConfigurationProvider
    {
        /// <summary>
        /// Occurs when all blocking configuration is received
        /// </summary>
        event EventHandler ConfigurationReceived;

        /// <summary>
        /// Occurs when sources of a stream owner has been changed
        /// </summary>
        event EventHandler<StreamOwnerReconnectedEventArgs> StreamOwnerSourcesInvalidated;
    }
}
