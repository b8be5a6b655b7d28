// Written from its subclasses (NotificationBubbleHost, TileBubbleHost): what holds a map bubble.
namespace Lantedor.Platform.Maps.Controls
{
    public abstract class BubbleHost
    {
        public MapBubbleControl Bubble { get; protected set; }
    }
}
