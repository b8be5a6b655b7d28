// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.UnitDiscovery
{
    public interface IVideoUnitItem
    {
    }
}
