// Written from its callers in 054.
namespace Lantedor.Platform.Windows.Controls.Notifications
{
    public abstract class NotificationTrayBase
    {
    }
}
