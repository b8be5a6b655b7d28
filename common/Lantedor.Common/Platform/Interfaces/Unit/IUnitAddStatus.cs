// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.Unit
{
    public interface IUnitAddStatus
    {
    }
}
