/*
 * Exposes the current offline-sync, general and Acaas configuration objects to callers.
 */
using Lantedor.AccessControl.AccessManager.Config;

namespace Lantedor.AccessControl.AccessManager
{
    public interface IConfigurationSource
    {
        AccessControlOfflineSyncConfig SyncConfig { get; }
        AccessControlGeneralConfig GeneralConfig { get; }
        AccessControlAcaasConfig AcaasConfig { get; }
    }
}
