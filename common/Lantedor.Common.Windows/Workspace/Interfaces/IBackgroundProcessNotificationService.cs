// Written from its callers in 054 (the archive transfer service shows each running transfer as a
// background process of the workspace's notification tray). The workspace (the host) provides it.
using System;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Workspace.Interfaces
{
    public interface IBackgroundProcessNotificationService
    {
        /// <summary>Shows a running process; its token. The callback is called with the token when its details are asked for.</summary>
        Guid AddProcess(string name, ImageSource image, Action<Guid> detailRequested);

        void UpdateProgress(Guid token, string message);

        /// <summary>The process's progress, in percent.</summary>
        void UpdateProgress(Guid token, double progress);

        /// <summary>Ends the process with its result and the content shown for it.</summary>
        void EndProcess(Guid token, Result result, object content, bool showNotification);

        /// <summary>Removes the process.</summary>
        void ClearProcess(Guid token);

        /// <summary>The process of the token; null when it was removed.</summary>
        IBackgroundProcessNotification GetNotification(Guid token);

        /// <summary>Processes were added or removed (the user cleared them).</summary>
        event EventHandler<CollectionChangedEventArgs> CollectionChanged;

        /// <summary>Slides a notification in (a snapshot saved: 054's video content).</summary>
        void Notify(Lantedor.Windows.Controls.SlidingNotificationBase notification);
    }
}
