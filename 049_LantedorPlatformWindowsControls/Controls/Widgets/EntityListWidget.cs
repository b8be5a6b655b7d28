// Written from its callers in 054 (the tailing page's designer): the widget that edits the entities of the selected zone.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    public class EntityListWidget : Control
    {
        /// <summary>Raised when the user changed what the widget edits.</summary>
        public event EventHandler<EventArgs> ConfigurationChanged;

        protected virtual void OnConfigurationChanged() => ConfigurationChanged?.Invoke(this, EventArgs.Empty);
    }
}
