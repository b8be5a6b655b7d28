/*
 * Lists three ways to divide an area: vertically, horizontally, or as a grid.
 */
namespace Lantedor.Synergis.Tiles.Designer
{
    public enum SplitType
    {
        Vertical,
        Horizontal,
        Grid
    }
}
