// Written from its callers in 054 (which names it in this namespace in full), 039 and 043: the provider of the
// rows of running entities that stand in areas.
namespace Lantedor.Platform.Reporting.SystemStatus.Providers
{
    public class AreaRunningEntitySystemStatusProvider : RunningEntitySystemStatusProvider
    {
    }
}
