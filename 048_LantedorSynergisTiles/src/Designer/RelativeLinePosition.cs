/*
 * Names the four sides one line may sit on relative to another, plus an unlinked state.
 */
namespace Lantedor.Synergis.Tiles.Designer
{
    public enum RelativeLinePosition
    {
        Left,
        Top,
        Right,
        Bottom,
        NotLinked
    }
}
