// Written from its callers in 054: how an element shows (Transition.Entrance); None: at once.
namespace Lantedor.Windows.Controls
{
    public enum EntranceTransitionType
    {
        None,
        Expand,
    }
}
