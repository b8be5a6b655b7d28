// Written from its callers in 039 (the card reader tray): what a notification tray supports beside its icon.
namespace Lantedor.Platform.Windows.Controls.Notifications
{
    public enum NotificationTrayBehavior
    {
        /// <summary>The tray shows a view of its own category of notifications.</summary>
        CategorySpecificView,
    }
}
