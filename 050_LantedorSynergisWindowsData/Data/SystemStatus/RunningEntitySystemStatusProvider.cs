// Written from its callers (the system-status providers of 039, 043 and 054): a page of the system-status task
// listing the entities of some types with their running state, one row an entity; a provider adds its own columns
// (InitializeValues), fills a row from the entity (BuildRow) and copies a rebuilt row's values (UpdateRow). Rows are
// rebuilt when the Directory tells of a change to a listed entity.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;

namespace Lantedor.Platform.Reporting.SystemStatus.Providers
{
    public abstract class RunningEntitySystemStatusProvider : Lantedor.Platform.Interfaces.SystemStatus.Providers.ISystemStatusProvider
    {
        public abstract ImageSource Image { get; }

        public abstract string Name { get; }

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>The user the page reads entities for; the logged-on user unless the page impersonates one.</summary>
        public Guid UserToImpersonate { get; set; }

        /// <summary>The rows: SourceEntityGuid, SourceEntityName and RunningState, then the provider's columns.</summary>
        public DataTable Data { get; } = new DataTable();

        public List<EntityType> EntityTypes { get; } = new List<EntityType>();

        public List<string> DisplayableFields { get; } = new List<string>();

        public List<string> VisibleFields { get; set; } = new List<string>();

        public List<StatusFilter> RunningStates { get; } = new List<StatusFilter>();

        public SystemStatusFilter Filter { get; } = new SystemStatusFilter();

        /// <summary>The rows the user selected on the page (the page keeps them); 054's contextual actions act on them.</summary>
        public List<DataRow> SelectedEntities { get; } = new List<DataRow>();

        /// <summary>The entity changes the page asks the Directory to tell of.</summary>
        public List<AppFilter> AppFilters { get; } = new List<AppFilter>();

        /// <summary>The data of an entity whose change rebuilds its row.</summary>
        protected virtual ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.RunningState | ValidFlags.Entity; }
        }

        /// <summary>Connects the provider, makes its columns and lists the entities of its types.</summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
            UserToImpersonate = Proxy.CurrentUserGuid;
            InitializeValues();
            Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            var entities = EntityTypes.SelectMany(type => Proxy.EntityManager.GetEntityList(type)).Distinct().ToList();
            UpdateEntities(PrefetchEntityData(entities)).Wait();
        }

        protected virtual void InitializeValues()
        {
            Data.Columns.Add("SourceEntityGuid", typeof(Guid));
            Data.Columns.Add("SourceEntityName", typeof(string));
            Data.Columns.Add("RunningState", typeof(RunningState));
            Data.PrimaryKey = new[] { Data.Columns["SourceEntityGuid"] };
        }

        /// <summary>Loads the monitored data of the entities; returns those the Directory knows.</summary>
        protected virtual IList<Guid> PrefetchEntityData(IList<Guid> entities)
        {
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, entities, MonitoredValidFlags);
            return entities.Where(entity => Proxy.EntityManager.GetEntity<IBOEntity>(entity) != null).ToList();
        }

        /// <summary>The row of an entity the user can reach; null for another.</summary>
        protected virtual DataRow BuildRow(Guid entity)
        {
            var boEntity = Proxy.GetSecureEntity<IBOEntity>(entity, UserToImpersonate);
            if (boEntity == null)
            {
                return null;
            }

            var row = Data.NewRow();
            row["SourceEntityGuid"] = entity;
            row["SourceEntityName"] = boEntity.Name;
            return row;
        }

        protected virtual void UpdateRow(DataRow row, DataRow newRow)
        {
            row["SourceEntityName"] = newRow["SourceEntityName"];
            row["RunningState"] = newRow["RunningState"];
        }

        /// <summary>Rebuilds the rows of the entities changed that the page lists.</summary>
        protected virtual void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            var ids = e.Updates.Where(update => EntityTypes.Contains(update.EntityType)).Select(update => update.EntityGuid).ToList();
            if (ids.Count > 0)
            {
                UpdateEntities(ids);
            }
        }

        /// <summary>Adds, replaces or removes the rows of the entities, as each now reads.</summary>
        protected Task UpdateEntities(IList<Guid> entities)
        {
            return Task.Run(() =>
            {
                lock (Data)
                {
                    foreach (var entity in entities.Distinct())
                    {
                        var newRow = BuildRow(entity);
                        var row = Data.Rows.Find(entity);
                        if (newRow == null)
                        {
                            row?.Delete();
                        }
                        else if (row == null)
                        {
                            Data.Rows.Add(newRow);
                        }
                        else
                        {
                            UpdateRow(row, newRow);
                        }
                    }

                    Data.AcceptChanges();
                }
            });
        }

        /// <summary>
        /// Shows the status history report given on the provider's entities; true when one was shown. The workspace's
        /// report pages are not part of this checkout (039's unit provider asks for the health report): none is
        /// shown, and the caller is told so.
        /// </summary>
        public virtual bool CreateAndShowStatusHistoryReport(Guid reportGuid)
        {
            return false;
        }

        /// <summary>Queries the rows of the provider's entities again (054's archiver provider asks).</summary>
        public virtual void LaunchQuery()
        {
        }

        /// <summary>Evaluates the page's commands again.</summary>
        protected virtual void InvalidateCommands()
        {
        }

        /// <summary>Called when the page shows the provider or stops showing it.</summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>Releases what the provider follows.</summary>
        public virtual void Dispose()
        {
        }

        /// <summary>The id of the entity query whose result the provider waits for (054's camera provider starts its own).</summary>
        protected int m_queryId;
        private bool m_isActive;

        /// <summary>True from a query's start until its result is in.</summary>
        public bool IsWaitingResult { get; protected set; }

        /// <summary>The most rows a query asks for; no limit unless the page sets one.</summary>
        public int MaximumResultCount { get; set; } = int.MaxValue;

        /// <summary>True when the last query stopped at <see cref="MaximumResultCount"/>.</summary>
        public bool IsMaxResultReached { get; protected set; }

        /// <summary>The rows the last query gave.</summary>
        public int RowCount { get; protected set; }

        /// <summary>True while the page shows the provider.</summary>
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        /// <summary>The dispatcher of the thread the provider was made on (the page's), which its rows are changed on.</summary>
        protected System.Windows.Threading.Dispatcher Dispatcher { get; } = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>The views of the page's entity selector the provider's entities are chosen in (039's unit page).</summary>
        public List<SystemStatusSelectorView> SystemStatusSelectorViews { get; } = new List<SystemStatusSelectorView>();
    }

    /// <summary>A provider whose entities sit in areas (the page lists them under the area the filter names).</summary>
    public abstract class AreaRunningEntitySystemStatusProvider : RunningEntitySystemStatusProvider
    {
        /// <summary>The areas above the entity, from the top one down, as the page's LogicalPath column shows them.</summary>
        protected string ExtractFullPath(Guid entity)
        {
            var names = new List<string>();
            var visited = new HashSet<Guid> { entity };
            IBOEntity current = Proxy.EntityManager.GetEntity<IBOEntity>(entity);
            while (current != null && current.HierarchicalParents != null && current.HierarchicalParents.Count > 0)
            {
                Guid parentGuid = current.HierarchicalParents[0];
                current = visited.Add(parentGuid) ? Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid) : null;
                if (current != null)
                {
                    names.Insert(0, current.Name);
                }
            }

            return string.Join("/", names);
        }
    }
}
