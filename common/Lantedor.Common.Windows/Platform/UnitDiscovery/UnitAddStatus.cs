// Written from its callers in 054.
namespace Lantedor.Platform.UnitDiscovery
{
    public class UnitAddStatus
    {
    }
}
