/*
 * Gives read access to the current discovery configuration.
 */
using Lantedor.AccessControl.AccessManager.Services;

namespace Lantedor.AccessControl.AccessManager
{
    public interface IDiscoveryConfigurationSource
    {
        DiscoveryConfiguration Current { get; }
    }
}
