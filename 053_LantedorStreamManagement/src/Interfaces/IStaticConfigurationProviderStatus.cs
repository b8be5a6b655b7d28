using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to transmit the state of the static configuration provider.
    /// </summary>
    public interface IStaticConfigurationProviderStatus : IEquatable<IStaticConfigurationProviderStatus>
    {
        /// <summary>
        /// Gets the status message that describes the current configuration provider state.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets the state of the current configuration provider.
        /// </summary>
        MediaRouterComponentState ProviderStaticConfigurationProviderState { get; set; }
    }
}
