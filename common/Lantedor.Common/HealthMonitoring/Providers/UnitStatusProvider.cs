
namespace Lantedor.HealthMonitoring.Providers
{
    public class UnitStatusProvider
    {
    }
}
