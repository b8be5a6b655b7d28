// Written from its caller (MapToolCategory): a tool of the map designer.

namespace Lantedor.Platform.Maps.Designer
{
    public class MapTool
    {
    }
}
