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

        public ObservableCollection<EntityType> SelectableEntityTypes => m_browser.SelectableEntityTypes;

        /// <summary>The entities the selector does not offer.</summary>
        public List<Guid> ExcludedEntitites { get; } = new List<Guid>();

        public bool AllowSynchronizedEntities { get; set; } = true;

        /// <summary>The entities selected, less the excluded ones.</summary>
        public IList<Guid> SelectedEntities => m_browser.SelectedItems.Select(i => i.Guid).Where(g => !ExcludedEntitites.Contains(g)).ToList();

        public void Initialize(IWorkspace workspace)
        {
            m_browser.Initialize(workspace);
        }

        public void Refresh()
        {
            m_browser.AutoDetermineMode();
            m_browser.Refresh();
        }

        public void Dispose()
        {
            m_browser.Dispose();
        }
    }
}
