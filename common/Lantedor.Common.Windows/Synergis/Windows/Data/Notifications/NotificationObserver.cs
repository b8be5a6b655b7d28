// Written from its callers in 054 (NotificationObserver.Instance.AddNotification): the one place of the client where
// notifications are posted; the workspace's notification tray listens to NotificationAdded and shows them.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Notifications;

namespace Lantedor.Synergis.Windows.Data.Notifications
{
    public sealed class NotificationObserver
    {
        private readonly List<Notification> m_notifications = new List<Notification>();

        private NotificationObserver()
        {
        }

        public static NotificationObserver Instance { get; } = new NotificationObserver();

        /// <summary>Raised with each notification added, for the tray to show it.</summary>
        public event EventHandler<EventArgs<Notification>> NotificationAdded;

        /// <summary>The notifications posted so far, oldest first.</summary>
        public IList<Notification> Notifications
        {
            get
            {
                lock (m_notifications)
                    return m_notifications.ToArray();
            }
        }

        public void AddNotification(Notification notification)
        {
            lock (m_notifications)
                m_notifications.Add(notification);
            NotificationAdded?.Invoke(this, new EventArgs<Notification>(notification));
        }
    }
}
