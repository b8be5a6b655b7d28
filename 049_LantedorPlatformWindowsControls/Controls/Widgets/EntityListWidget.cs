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

        /// <summary>The entities of the zone, as the widget lists them.</summary>
        public System.Collections.ObjectModel.ObservableCollection<Guid> Entities { get; } = new System.Collections.ObjectModel.ObservableCollection<Guid>();

        /// <summary>The types of entity the user may add, and the entities that may not be added (the zone's own camera).</summary>
        public Lantedor.Synergis.Common.Config.IEntityTypeCollection EntityTypes { get; private set; }
        public System.Collections.Generic.IList<Guid> ExcludedEntities { get; private set; } = new Guid[0];

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Lantedor.Synergis.Common.Config.IEntityTypeCollection entityTypes, System.Collections.Generic.IList<Guid> excludedEntities)
        {
            Workspace = workspace;
            EntityTypes = entityTypes;
            ExcludedEntities = excludedEntities;
        }

        /// <summary>Drops from <see cref="Entities"/> those the widget may not list.</summary>
        public void Refresh()
        {
            for (int i = Entities.Count - 1; i >= 0; i--)
                if (ExcludedEntities.Contains(Entities[i]))
                    Entities.RemoveAt(i);
        }
    }
}
