// Written from its callers in 054 (the tile video preview builder): the source of an alarm's video preview; None: the
// alarm has no preview. The other sources are not named in the checkout.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum PreviewSourceVideoMode
    {
        None,
    }
}
