// Written from its callers in 054.
namespace Lantedor.Windows.Data.Input
{
    /// <summary>Whether a key went down, came up, or neither (a one-shot command).</summary>
    public enum KeyTransition
    {
        None,
        Down,
        Up,
    }
}
