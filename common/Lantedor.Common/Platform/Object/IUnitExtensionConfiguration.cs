// Written from its callers in 054.
namespace Lantedor.Platform.Object
{
    public interface IUnitExtensionConfiguration
    {
    }
}
