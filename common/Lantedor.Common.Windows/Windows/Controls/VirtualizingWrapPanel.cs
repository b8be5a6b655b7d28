// Written from its callers in 054.
namespace Lantedor.Windows.Controls
{
    public abstract class VirtualizingWrapPanel
    {
    }
}
