// Written from its callers in 054.
namespace Lantedor.Platform.Reporting.SystemStatus.Providers
{
    public abstract class RunningEntitySystemStatusProvider
    {
    }
}
