using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A list of entities to pick several from (a cardholder's groups, a door's cameras or recipients): the entity
    /// browser of the types given, less the entities excluded; raises <see cref="SelectedEntititesChanged"/> as the
    /// selection changes. Written from the access-control module's configuration controls.
    /// </summary>
    public class EntitySelector : UserControl, IDisposable
    {
        private readonly EntityBrowser m_browser = new EntityBrowser();

        public EntitySelector()
        {
            m_browser.IsAllowMultipleSelection = true;
            m_browser.SelectionChanged += (sender, e) =>
            {
                SelectedEntities.Clear();
                foreach (var guid in m_browser.SelectedItems.Select(i => i.Guid).Where(g => !ExcludedEntitites.Contains(g)))
                    SelectedEntities.Add(guid);
                SelectedEntititesChanged?.Invoke(this, EventArgs.Empty);
            };
            Content = m_browser;
        }

        public event EventHandler SelectedEntititesChanged;

        public EntityTypeCollection EntityTypes => m_browser.EntityTypes;

        /// <summary>The types (with their sub types) the user may select; the browser takes them on Refresh.</summary>
        public EntityTypeCollection SelectableEntityTypes { get; } = new EntityTypeCollection();

        /// <summary>The entities the selector does not offer.</summary>
        public List<Guid> ExcludedEntitites { get; } = new List<Guid>();

        public bool AllowSynchronizedEntities { get; set; } = true;

        /// <summary>The entities selected, less the excluded ones: kept as the user selects, and set by the callers, who
        /// then show it with <see cref="UpdateSelection"/>.</summary>
        public IList<Guid> SelectedEntities { get; } = new List<Guid>();

        public void Initialize(IWorkspace workspace)
        {
            m_browser.Initialize(workspace);
        }

        public void Refresh()
        {
            m_browser.SelectableEntityTypes.Clear();
            m_browser.SelectableEntitySubTypes.Clear();
            foreach (EntityType type in SelectableEntityTypes)
            {
                m_browser.SelectableEntityTypes.Add(type);
                foreach (byte subType in SelectableEntityTypes[type])
                    m_browser.SelectableEntitySubTypes.Add(subType);
            }
            m_browser.AutoDetermineMode();
            m_browser.Refresh();
        }

        public void Dispose()
        {
            m_browser.Dispose();
        }

        /// <summary>Selects in the browser the entities <see cref="SelectedEntities"/> holds.</summary>
        public void UpdateSelection()
        {
            m_browser.SelectEntities(SelectedEntities.ToList());
        }

        /// <summary>The view the browser shows its items in.</summary>
        public Type ViewType
        {
            get => m_browser.ViewType;
            set => m_browser.ViewType = value;
        }
    }
}
