// Written from its callers in 054.
namespace Lantedor.HealthMonitoring.Providers
{
    public interface IHealthStatusProvider
    {
    }
}
