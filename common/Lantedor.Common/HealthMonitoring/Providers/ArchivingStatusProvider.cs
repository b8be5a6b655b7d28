// Written from its callers in 051 (the archiver agent registers and releases it; it raises no status of its own there).
namespace Lantedor.HealthMonitoring.Providers
{
    public class ArchivingStatusProvider : StatusProviderBase
    {
    }
}
