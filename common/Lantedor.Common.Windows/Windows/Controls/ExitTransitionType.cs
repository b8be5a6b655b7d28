// Written from its callers in 054: how an element hides (Transition.Exit); None: at once.
namespace Lantedor.Windows.Controls
{
    public enum ExitTransitionType
    {
        None,
        Shrink,
    }
}
