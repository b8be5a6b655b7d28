// Written from its caller in 054 (the video viewer warns about a large stream in a small tile only on a page of this
// kind). No page layout of the checkout derives from it, so the warning is not shown.
using Lantedor.Synergis.Windows.Data.Layouts;

namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>The layout of a page whose fields show what the Directory proxy gives.</summary>
    public abstract class ProxyLayout : FieldLayout
    {
    }
}
