using System;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Event payload for the notification fired when a backup is detected or removed.
    /// </summary>
    public class BackupPresenceNotificationEventArgs : EventArgs
    {
        public bool IsBackupPresent { get; private set; }

        public BackupPresenceNotificationEventArgs(bool isBacukpPresent)
        {
            // Keeps the flag exactly as passed in; the event args cannot be changed afterwards.
            IsBackupPresent = isBacukpPresent;
        }
    }
}
