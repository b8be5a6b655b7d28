// Written from its callers in 054 (the video viewer and the vault tell the user of a failure they do not stop on):
// one message for the workspace's notification tray, with its title and icon.
using System;
using System.Windows.Forms;

namespace Lantedor.Synergis.Common.Interfaces.Notifications
{
    public class Notification
    {
        public Notification(string title, string message, MessageBoxIcon icon)
        {
            Title = title;
            Message = message;
            Icon = icon;
            Timestamp = DateTime.UtcNow;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public MessageBoxIcon Icon { get; private set; }

        /// <summary>When the notification was made (UTC).</summary>
        public DateTime Timestamp { get; private set; }
    }
}
