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
            m_browser.SelectionChanged += (sender, e) => SelectedEntititesChanged?.Invoke(this, EventArgs.Empty);
            Content = m_browser;
        }

        public event EventHandler SelectedEntititesChanged;

        public EntityTypeCollection EntityTypes => m_browser.EntityTypes;

        /// <summary>The types (with their sub types) the user may select; the browser takes them on Refresh.</summary>
        public EntityTypeCollection SelectableEntityTypes { get; } = new EntityTypeCollection();

        /// <summary>The entities the selector does not offer.</summary>
        public List<Guid> ExcludedEntitites { get; } = new List<Guid>();

        public bool AllowSynchronizedEntities { get; set; } = true;

        /// <summary>
        /// The entities selected, less the excluded ones, read from the browser; a caller may change the list and give it
        /// back to the browser with <see cref="UpdateSelection"/>.
        /// </summary>
        public IList<Guid> SelectedEntities
        {
            get
            {
                m_selectedEntities.Clear();
                m_selectedEntities.AddRange(m_browser.SelectedItems.Select(i => i.Guid).Where(g => !ExcludedEntitites.Contains(g)));
                return m_selectedEntities;
            }
        }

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

        private readonly List<Guid> m_selectedEntities = new List<Guid>();

        /// <summary>Selects in the browser the entities of the list SelectedEntities gave (039's cardholder tab reverts a selection so).</summary>
        public void UpdateSelection()
        {
            m_browser.SelectEntities(m_selectedEntities.ToList());
        }
    }
}
