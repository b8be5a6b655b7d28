// Written from its callers (040's credential request history report asks the proxy's activity trail workflow). The
// platform's own proxy class is not in the checkout and the Directory stand-in is not one, so the report sends no
// query through it here.
using Lantedor.Sentinel.DSProxy.Workflows;

namespace Lantedor.Sentinel.DSProxy
{
    public abstract class TDSProxy
    {
        public abstract IWFActivityTrails WFActivityTrails { get; }
    }
}
