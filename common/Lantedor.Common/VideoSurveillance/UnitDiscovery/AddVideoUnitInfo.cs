// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.UnitDiscovery
{
    public class AddVideoUnitInfo
    {
    }
}
