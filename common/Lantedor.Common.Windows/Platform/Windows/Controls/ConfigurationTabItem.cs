// Written from its callers in 054 (the camera colour and motion detection pages put their editor in the selected
// schedule's or zone's tab).
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A tab of a configuration page for one entity (a schedule, a motion zone); the page gives it its editor.</summary>
    public class ConfigurationTabItem : TabItem
    {
        public ConfigurationTabItem(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }

        /// <summary>Shows the editor in the tab (one editor moves from tab to tab as the selection changes).</summary>
        public void SetContent(object content)
        {
            var owner = content is System.Windows.FrameworkElement element ? element.Parent as ContentControl : null;
            if (owner != null && !ReferenceEquals(owner, this))
                owner.Content = null;
            Content = content;
        }
    }
}
