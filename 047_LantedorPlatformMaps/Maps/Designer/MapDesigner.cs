// Written from its callers (the designer toolbar items): the map designer the toolbar acts on.

namespace Lantedor.Platform.Maps.Designer
{
    public class MapDesigner
    {
    }
}
