// Written from its callers in 054.
namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public abstract class BookmarkEvent
    {
    }
}
