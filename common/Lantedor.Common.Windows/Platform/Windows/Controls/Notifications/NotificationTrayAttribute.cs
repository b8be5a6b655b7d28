// Written from its callers in 039 (the card reader and card request trays): marks a notification tray for the
// workspace to create, with the place it takes in the tray.
using System;

namespace Lantedor.Platform.Windows.Controls.Notifications
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class NotificationTrayAttribute : Attribute
    {
        public NotificationTrayAttribute(int priority)
        {
            Priority = priority;
        }

        /// <summary>The tray's place among the others: lower first.</summary>
        public int Priority { get; private set; }
    }
}
