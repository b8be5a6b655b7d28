// Written from its callers (047's bubble hosts, 039 and 043's popups): where a bubble sits beside what it points at.

namespace Lantedor.Windows.Controls
{
    public enum BubblePosition
    {
    }
}
