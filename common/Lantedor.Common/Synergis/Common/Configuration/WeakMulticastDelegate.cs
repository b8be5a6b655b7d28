// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Configuration
{
    public class WeakMulticastDelegate
    {
    }
}
