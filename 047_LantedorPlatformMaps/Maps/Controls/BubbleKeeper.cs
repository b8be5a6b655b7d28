// Written from its callers (BubbleManager, MapHost): the bubbles of a map kept open across map changes.

namespace Lantedor.Platform.Maps.Controls
{
    public class BubbleKeeper
    {
    }
}
