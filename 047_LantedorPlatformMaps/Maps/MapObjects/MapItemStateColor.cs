// Written from its users (MOShape, MOText, ShapeItem): the colour a shape takes in one state of its entity.

namespace Lantedor.Platform.Maps.MapObjects
{
    public class MapItemStateColor
    {
    }
}
