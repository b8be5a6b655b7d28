// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.CopyConfig.Providers
{
    public abstract class CopyConfigProvider
    {
    }
}
