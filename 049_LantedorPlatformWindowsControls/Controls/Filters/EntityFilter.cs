// Written from its callers in 049 (partition and role filters of the entity search) and 040 (report filter configurations).
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>Says which entities an <see cref="EntityFilter"/> offers.</summary>
    public abstract class EntityFilterConfig
    {
        /// <summary>The entity types offered, each with the sub types it is restricted to; null offers none.</summary>
        public virtual IEntityTypeCollection EntityTypes
        {
            get { return null; }
        }

        /// <summary>True to let several entities be checked; false for a single choice.</summary>
        public virtual bool IsCheckable
        {
            get { return false; }
        }

        /// <summary>Of the types shown, those that can be picked; null lets every shown type be picked.</summary>
        public virtual System.Collections.Generic.IList<EntityType> SelectableEntityTypes
        {
            get { return null; }
        }

        /// <summary>False to leave out entities synchronized from another system.</summary>
        public virtual bool AllowSynchronizedEntities
        {
            get { return true; }
        }

        /// <summary>Single to let only one entity be picked.</summary>
        public virtual SelectionMode SelectionMode
        {
            get { return SelectionMode.Extended; }
        }
    }

    /// <summary>Picks entities in an entity browser; its value is an <see cref="EntityCriteria"/> of the entities chosen.</summary>
    public class EntityFilter : FilterBase
    {
        /// <summary>How a report's entity filter behaves (named by 040's [ReportFilter] parameters).</summary>
        [Flags]
        public enum Flags
        {
            Standard = 0,
            IncludeEntities = 1,
            AllowsHierarchyEntities = 2,
            Required = 4,
            AllowsAllEntities = 8,
            AllIfEmpty = 16,
            DisableSetMode = 32,
            ValidateLicenses = 64,
        }

        /// <summary>The browser the entities are chosen in (its entity and role types can be widened by the caller).</summary>
        internal readonly EntityBrowser m_entityBrowser = new EntityBrowser();

        public EntityFilter()
        {
            m_entityBrowser.SelectionChanged += OnBrowserSelectionChanged;
            Content = m_entityBrowser;
            Value = new EntityCriteria();
        }

        /// <summary>The filter whose report this filter serves; a filter standing alone is its own.</summary>
        public FilterBase ReportFilter { get; set; }

        /// <summary>True while the parameters are being set; the selection changes it makes are not the user's.</summary>
        public bool SettingParameters { get; set; }

        /// <summary>False to hide the advanced search (a search dialog opened from a search dialog has none).</summary>
        public bool IsAdvancedSearchAvailable { get; set; }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_entityBrowser.Initialize(workspace);
        }

        /// <summary>
        /// The parameter is an <see cref="EntityFilterConfig"/> type, whose entity types are offered, or an entity type.
        /// </summary>
        public override void SetParameters(params object[] objParams)
        {
            if (objParams == null || objParams.Length == 0)
            {
                throw new ArgumentException("An EntityFilterConfig type or an entity type is expected.");
            }

            EntityTypeCollection entityTypes = m_entityBrowser.EntityTypes;
            entityTypes.Clear();

            var configType = objParams[0] as Type;
            if (configType != null && typeof(EntityFilterConfig).IsAssignableFrom(configType))
            {
                var config = (EntityFilterConfig)Activator.CreateInstance(configType);
                if (config.EntityTypes != null)
                {
                    foreach (EntityType entityType in config.EntityTypes)
                    {
                        entityTypes.Add(entityType, config.EntityTypes[entityType]);
                    }
                }

                m_entityBrowser.IsAllowMultipleSelection = config.IsCheckable && config.SelectionMode != SelectionMode.Single;
                m_entityBrowser.SelectableEntityTypes.Clear();
                if (config.SelectableEntityTypes != null)
                {
                    foreach (EntityType selectable in config.SelectableEntityTypes)
                    {
                        m_entityBrowser.SelectableEntityTypes.Add(selectable);
                    }
                }
            }
            else if (objParams[0] is EntityType)
            {
                entityTypes.Add((EntityType)objParams[0], new byte[0]);
                m_entityBrowser.IsAllowMultipleSelection = true;
            }
            else
            {
                throw new ArgumentException("An EntityFilterConfig type or an entity type is expected.");
            }

            if (Workspace != null)
            {
                m_entityBrowser.Refresh();
            }
        }

        public override void Reset()
        {
            base.Reset();
            Value = new EntityCriteria();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_entityBrowser.SelectionChanged -= OnBrowserSelectionChanged;
                m_entityBrowser.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();

            var criteria = new EntityCriteria();
            criteria.IncludedEntities.AddRange(m_entityBrowser.SelectedItems.Select(i => i.Guid).Where(g => g != Guid.Empty).Distinct());
            criteria.RequiresExpansion = criteria.IncludedEntities.Count > 0;
            Value = criteria;
        }

        protected override void UpdateWarnings()
        {
            Warnings.Clear();
            var criteria = Value as EntityCriteria;
            if (IsApplied && (criteria == null || criteria.IncludedEntities.Count == 0))
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(4221)));
            }
        }

        protected override void ValidateState()
        {
            var criteria = Value as EntityCriteria;
            IsStateValid = criteria != null && criteria.IncludedEntities.Count > 0;
        }

        protected override void UpdateSummary()
        {
            var criteria = Value as EntityCriteria;
            if (criteria == null || criteria.IncludedEntities.Count == 0 || Workspace == null)
            {
                Summary = null;
                ShortSummary = null;
                return;
            }

            Summary = criteria.GetSummary(Workspace.Proxy).ToString();
            ShortSummary = criteria.IncludedEntities.Count == 1 ? Summary : string.Format(TLanguage.GetString(1811), criteria.IncludedEntities.Count);
        }

        private void OnBrowserSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SettingParameters)
            {
                return;
            }

            RefreshValue();
        }
    }
}
