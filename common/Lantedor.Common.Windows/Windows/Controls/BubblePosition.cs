// Written from its callers (047's bubble hosts and bubble control): where a bubble sits beside what it
// points at.
namespace Lantedor.Windows.Controls
{
    public enum BubblePosition
    {
        Right,
        RightBottom,
        Left,
        Bottom,
        BottomCenter,
        BottomLeft,
        BottomRight,
        TopCenter,
        TopLeft,
        TopRight,
        North,
        CenterOnItem,
        // Named by 054.
        East,
        Top,
        /// <summary>On the right, its top at the target's top (043's area widget).</summary>
        RightTop,
        // Named by 039's card reader tray (a name only).
        InsideTop,
    }
}
