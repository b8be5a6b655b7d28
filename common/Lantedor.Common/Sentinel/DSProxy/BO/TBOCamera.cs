// Written from its callers in 054.
namespace Lantedor.Sentinel.DSProxy.BO
{
    public class TBOCamera
    {
    }
}
