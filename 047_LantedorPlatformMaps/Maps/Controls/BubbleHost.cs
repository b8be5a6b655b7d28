// Written from its subclass (NotificationBubbleHost): what holds a map bubble.

namespace Lantedor.Platform.Maps.Controls
{
    public abstract class BubbleHost
    {
    }
}
