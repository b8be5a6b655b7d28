// Written from its callers in 054 (the video file timeline's bookmarks): what a bookmark's popup shows on the
// timeline, its time in the given time zone, the camera's name and the bookmark's notes, one line each.
using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class BookmarkPopupCtl : UserControl
    {
        /// <summary>Shows the bookmark; a UTC time is shown in the time zone given (none: as it is).</summary>
        public void Initialize(IWorkspace workspace, DateTime eventTime, string notes, Guid camera, TimeZoneInfo timeZone)
        {
            var time = timeZone != null && eventTime.Kind == DateTimeKind.Utc ? TimeZoneInfo.ConvertTimeFromUtc(eventTime, timeZone) : eventTime;
            var manager = workspace != null && workspace.Proxy != null ? workspace.Proxy.EntityManager : null;
            var entity = manager != null && camera != Guid.Empty ? manager.GetEntity<IBOEntity>(camera) : null;

            var panel = new StackPanel { Margin = new System.Windows.Thickness(4) };
            panel.Children.Add(new TextBlock { Text = time.ToString() });
            if (entity != null)
                panel.Children.Add(new TextBlock { Text = entity.Name });
            panel.Children.Add(new TextBlock { Text = notes ?? string.Empty, TextWrapping = System.Windows.TextWrapping.Wrap });
            Content = panel;
        }
    }
}
