using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management
{
    /// <summary>
    /// The presenter of a management page (cardholders, credentials, visitors): the entity type it lists, the report
    /// whose results it shows, the search that fills it, the selection and the create/modify/delete commands on it.
    /// Written from its three subclasses and the panes that bind to it.
    /// </summary>
    public abstract class EntityPagePresenter : DependencyObject, IDisposable
    {
        private readonly Dictionary<ICommand, CommandBinding> m_commands = new Dictionary<ICommand, CommandBinding>();

        /// <summary>The client's workspace (the one the host hands to <see cref="Initialize"/>).</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        /// <summary>The report whose results the page lists.</summary>
        public ProxyReport Report { get; set; }

        /// <summary>The entities selected in the result list.</summary>
        public List<Guid> SelectedEntities { get; } = new List<Guid>();

        /// <summary>The text of the quick search; empty for none.</summary>
        public string SearchText { get; set; }

        /// <summary>One entity to list alone; empty for none.</summary>
        public Guid EntityGuidFilter { get; set; }

        /// <summary>The largest number of results a search returns.</summary>
        public int MaximumResultCount { get; set; } = 1000;

        /// <summary>The result count of the search under way.</summary>
        public int CurrentMaximumResultCount { get; set; } = 1000;

        public abstract EntityType EntityType { get; }

        /// <summary>The result column holding the entity's guid.</summary>
        public abstract string KeyField { get; }

        /// <summary>The result column the quick search matches.</summary>
        public abstract string SearchField { get; }

        /// <summary>The result column holding the entity's access status.</summary>
        public virtual string AccessStatusField => null;

        public virtual bool CanCreateEntity => false;

        public virtual bool CanDeleteEntity => false;

        public virtual bool CanModifyEntity => false;

        /// <summary>The commands the page registered, with when they may run.</summary>
        public IEnumerable<CommandBinding> CommandBindings => m_commands.Values;

        /// <summary>Raised when the results were searched again, so that the panes show them anew.</summary>
        public event EventHandler DataViewRefreshed;

        /// <summary>Raised when the page asks for its editor on an entity (empty for a new one), with the entities it may move to.</summary>
        public event EventHandler<DetailViewRequestArgs> CreationViewRequested;

        /// <summary>True when the page runs its search again once its editor closes.</summary>
        public bool ForceFilter { get; set; }

        /// <summary>Searches from the first results on.</summary>
        public void Search()
        {
            Search(true);
        }

        /// <summary>Lists the one entity alone.</summary>
        public void Search(Guid entity)
        {
            EntityGuidFilter = entity;
            Search(true);
        }

        /// <summary>
        /// Runs the page's report: its query is made, constrained by the page (<see cref="OnReportQuerying"/>), and sent
        /// for at most the current result count (from <see cref="MaximumResultCount"/> again when <paramref name="restart"/>).
        /// </summary>
        public void Search(bool restart)
        {
            if (restart)
                CurrentMaximumResultCount = MaximumResultCount;
            if (Report == null || Proxy == null)
                return;
            Report.Completed -= OnReportCompleted;
            Report.Completed += OnReportCompleted;
            Report.MaximumResultCount = CurrentMaximumResultCount;
            Report.Execute();
            OnReportQuerying(this, EventArgs.Empty);
            if (Report.ReportQuery != null)
                Proxy.ReportManager.BeginReportQuery(Report.ReportQuery, Report.Timeout);
        }

        /// <summary>Searches again with what is set, keeping the result count.</summary>
        public void RefreshSearch()
        {
            Search(false);
        }

        /// <summary>Drops the quick search and the single entity, and searches again.</summary>
        public void ClearSearch()
        {
            SearchText = string.Empty;
            EntityGuidFilter = Guid.Empty;
            Search(true);
        }

        /// <summary>Called when the text of the quick search changed.</summary>
        public virtual void FilterChanged()
        {
        }

        /// <summary>Asks the page's commands whether they may run again.</summary>
        public void UpdateCommandAvailability()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Drops the entities from the selection (entities deleted from the page).</summary>
        protected void RemoveEntities(List<Guid> entityGuids)
        {
            foreach (Guid guid in entityGuids.ToArray())
                SelectedEntities.Remove(guid);
        }

        /// <summary>Asks for the page's editor on the entity, with the entities it may move to.</summary>
        protected void GoToCreationView(Guid entity, List<Guid> entities)
        {
            CreationViewRequested?.Invoke(this, new DetailViewRequestArgs(entity, entities));
        }

        private void OnReportCompleted(object sender, EventArgs e)
        {
            DataViewRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        public virtual void OnDeleteEntity()
        {
        }

        public virtual void OnModifyEntity(Guid entity = new Guid())
        {
        }

        /// <summary>Adds the page's own items to the result list's context menu; true when the menu has items.</summary>
        public virtual bool AddMenuItemsToExistingContextMenu(ContextMenu existingContextMenu)
        {
            return existingContextMenu != null && existingContextMenu.Items.Count > 0;
        }

        /// <summary>Called before the report's query is sent, so that the page can constrain it.</summary>
        protected virtual void OnReportQuerying(object sender, EventArgs e)
        {
        }

        /// <summary>Adds the entities to the listed results (entities created from the page).</summary>
        protected virtual void InsertEntities(List<Guid> entityGuids)
        {
            foreach (Guid guid in entityGuids)
            {
                if (!SelectedEntities.Contains(guid))
                    SelectedEntities.Add(guid);
            }
        }

        protected void RegisterCommand(ICommand command, Predicate<object> canExecute, Action<object> execute)
        {
            m_commands[command] = new CommandBinding(command, (s, e) => execute(e.Parameter), (s, e) => e.CanExecute = canExecute(e.Parameter));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Report?.Dispose();
        }
    }
}
