// The client application's page service: the tasks of the application it runs as (the modules' [Task] pages and the
// [Report] classes of the modules and report libraries that their [TaskConfiguration] lets in, and the monitoring task),
// opened in a monitor and shown in its window; the entities and contents the modules send go to the tiles of the
// monitoring task.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Windows.Data.Reflection;
using Lantedor.Workspace.Pages;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    public class PageService : IPageService
    {
        private readonly IWorkspace m_workspace;
        private readonly Dictionary<Guid, Type> m_pageTypes = new Dictionary<Guid, Type>();
        private readonly List<TaskExtension> m_tasks = new List<TaskExtension>();
        // The task type of each open page, and the saved task a page was opened from.
        private readonly Dictionary<object, Guid> m_openTasks = new Dictionary<object, Guid>();
        private readonly Dictionary<object, Guid> m_savedTasks = new Dictionary<object, Guid>();
        private readonly List<ModuleBase> m_modules = new List<ModuleBase>();

        public PageService(IWorkspace workspace)
        {
            m_workspace = workspace;
            m_pageTypes[TaskGuids.Monitoring] = typeof(MonitoringPage);
        }

        /// <summary>The tasks the application lists (the monitoring task is the host's own and is not among them).</summary>
        public IList<TaskExtension> Tasks { get { return m_tasks.AsReadOnly(); } }

        /// <summary>The tasks of the modules that run in the application: their classes marked [Task] (pages) or [Report]
        /// whose [TaskConfiguration] names the application, or that have none; a report that only backs another task (its
        /// [ReportConfiguration] does not show it in clients) is not listed.</summary>
        public static IEnumerable<Type> TaskTypes(IEnumerable<ModuleBase> modules, ApplicationType application)
        {
            return modules.SelectMany(m => m.GetTypes<TaskAttribute>().Concat(m.GetTypes<ReportAttribute>())).Where(t => RunsIn(t, application));
        }

        /// <summary>Adds the tasks of the modules that run in the workspace's application.</summary>
        public void Add(IEnumerable<ModuleBase> modules)
        {
            m_modules.AddRange(modules);
            Add(TaskTypes(modules, m_workspace.ApplicationType));
        }

        /// <summary>Adds the host's own map task (no module has one): the page of the map library's map host.</summary>
        public void AddMapTask()
        {
            Add(new[] { typeof(MapPage) });
        }

        /// <summary>Adds the reports of a report library (an assembly without a module: 040) that the licence makes
        /// available and that run in the workspace's application.</summary>
        public void AddReports(Assembly library)
        {
            Add(library.GetTypes().Where(t => t.IsDefined(typeof(ReportAttribute), false) && !t.IsAbstract
                && FeatureAvailabilityManager.Instance.IsAvailable(t) && RunsIn(t, m_workspace.ApplicationType)));
        }

        /// <summary>The task of this id (its Guid) or name (its own or its page class's), or null. A page of the modules
        /// that [Discoverable(false)] keeps out of the list (043's staging page) is found too, and opens, but stays unlisted.</summary>
        public TaskExtension FindTask(string idOrName)
        {
            return Find(m_tasks, idOrName) ?? Find(Unlisted(), idOrName);
        }

        private TaskExtension Find(IEnumerable<TaskExtension> tasks, string idOrName)
        {
            Guid id;
            if (Guid.TryParse(idOrName, out id))
                return tasks.FirstOrDefault(t => t.Id == id);
            return tasks.FirstOrDefault(t => string.Equals(t.Name, idOrName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(m_pageTypes[t.Id].Name, idOrName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The modules' [Task] pages that [Discoverable(false)] keeps out of the list (043's staging page) and that run
        /// in the application: opened when named, never listed.</summary>
        public static IEnumerable<Type> UnlistedTaskTypes(IEnumerable<ModuleBase> modules, ApplicationType application)
        {
            return modules.Select(m => m.GetType().Assembly).Distinct().SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(TaskAttribute), false)
                && Attribute.GetCustomAttribute(t, typeof(DiscoverableAttribute)) is DiscoverableAttribute discoverable && !discoverable.IsDiscoverable
                && RunsIn(t, application));
        }

        /// <summary>The tasks of the unlisted pages that the licence makes available, made known to the service but not listed.</summary>
        private IEnumerable<TaskExtension> Unlisted()
        {
            foreach (Type type in UnlistedTaskTypes(m_modules, m_workspace.ApplicationType).Where(t => FeatureAvailabilityManager.Instance.IsAvailable(t)))
            {
                var task = new UserTaskExtension(TaskProvider.GetTaskDescriptor(type));
                task.Initialize(m_workspace);
                m_pageTypes[task.Id] = type;
                yield return task;
            }
        }

        /// <summary>True for a task of the application whose page the user may open: connected when it needs the
        /// Directory, holding the privileges its [PrivilegeSecurity] names.</summary>
        public bool CanExecuteTask(Guid taskType)
        {
            Type type;
            if (!m_pageTypes.TryGetValue(taskType, out type))
                return false;
            var configuration = Configuration(type);
            if (configuration != null && configuration.RequireProxy && !m_workspace.IsConnected)
                return false;
            var security = (PrivilegeSecurityAttribute)Attribute.GetCustomAttribute(type, typeof(PrivilegeSecurityAttribute), false);
            return security == null || security.Privileges.All(m_workspace.Privileges.HasPrivilege);
        }

        public object CreateTask(Guid taskType, Guid parent, string name)
        {
            return CreateTask(taskType, parent, name, null);
        }

        /// <summary>Opens a page of the task (a report in a report page) in the monitor, the active one when the parent
        /// names none, and shows it; a unique task's open page is shown again, in its monitor, instead. A configuration
        /// page opens on the sub-task given. Null when the task cannot run.</summary>
        public object CreateTask(Guid taskType, Guid parent, string name, ISubTaskExtension subTask)
        {
            IMonitor monitor = m_workspace.Monitors.FirstOrDefault(m => m.Id == parent) ?? m_workspace.ActiveMonitor;
            if (monitor == null || !CanExecuteTask(taskType))
                return null;

            Type type = m_pageTypes[taskType];
            var configuration = Configuration(type);
            object page = null;
            if (configuration != null && configuration.IsUnique)
            {
                IMonitor holding = m_workspace.Monitors.FirstOrDefault(m => m.Pages.Any(p => IsOf(p, taskType)));
                if (holding != null)
                {
                    monitor = holding;
                    page = holding.Pages.First(p => IsOf(p, taskType));
                }
            }

            if (page == null)
            {
                page = type.IsDefined(typeof(ReportAttribute), false) ? new ReportPage(type) : Activator.CreateInstance(type);
                var layout = page as PageLayoutBase;
                if (layout != null && !string.IsNullOrEmpty(name))
                    layout.Name = name;
                ((Lantedor.Workspace.IWorkspaceExtension)page).Initialize(m_workspace);
                m_openTasks[page] = taskType;
            }

            Show(monitor, page);
            var configurationPage = page as ConfigurationPage;
            if (configurationPage != null && subTask != null)
                configurationPage.SelectSubTask(subTask);
            return page;
        }

        public object CreateTask(Guid taskType, Guid parent)
        {
            return CreateTask(taskType, parent, null);
        }

        public Lantedor.Workspace.Pages.IPage CreateTask(Guid taskType)
        {
            return CreateTask(taskType, Guid.Empty) as Lantedor.Workspace.Pages.IPage;
        }

        /// <summary>Shows the content in a tile of the monitoring task, of the main (first) monitor or of the active one.
        /// This host's tiles draw no border of their own, so displayBorder changes nothing.</summary>
        public void DisplayContent(ITileContentGroup content, bool displayOnMainDisplay, bool displayBorder)
        {
            IMonitor monitor = displayOnMainDisplay ? m_workspace.Monitors.FirstOrDefault() : m_workspace.ActiveMonitor;
            MonitoringPage page = MonitoringPageOf(monitor);
            if (page != null && content != null)
                page.Show(content);
        }

        /// <summary>Shows each entity that a module's builder makes a content of in a tile of the active monitor's
        /// monitoring task.</summary>
        public void DisplayEntities(IEnumerable<Guid> entities)
        {
            var builder = m_workspace.Services.Get<ITileContentBuilderService>();
            MonitoringPage page = MonitoringPageOf(m_workspace.ActiveMonitor);
            if (builder != null && page != null)
                page.Show(entities.Select(builder.Build).Where(c => c != null).ToList());
        }

        /// <summary>Sends the selected tile of the active monitoring task, and the number of tiles, to the Directory.</summary>
        public void UpdateCurrentTileContext()
        {
            IMonitor monitor = m_workspace.ActiveMonitor;
            var page = monitor == null ? null : monitor.ActivePage as MonitoringPage;
            if (page == null)
                return;
            var action = page.GetCurrentTileContext();
            action.MonitorId = monitor.LogicalId;
            action.TileId = page.States.IndexOf(page.SelectedState);
            action.NumberOfTiles = page.Pattern.Count;
            m_workspace.Proxy.EventManager.SendAction(action);
        }

        /// <summary>Shows the open page of this id (the saved task it was opened from, or its task type); false when none is open.</summary>
        public bool DisplayTask(Guid taskId)
        {
            foreach (IMonitor monitor in m_workspace.Monitors)
            {
                object page = monitor.Pages.FirstOrDefault(p => m_savedTasks.ContainsKey(p) && m_savedTasks[p] == taskId || IsOf(p, taskId));
                if (page != null)
                {
                    Show(monitor, page);
                    return true;
                }
            }

            return false;
        }

        /// <summary>Opens the saved task (public, or of the user's own) as a page of its task type, under its name.</summary>
        public void OpenTask(Guid taskId)
        {
            IUserTask task = new UserTaskHelper(m_workspace).GetTask(taskId);
            if (task == null)
                return;
            object page = CreateTask(task.TaskType, Guid.Empty, task.Name);
            if (page != null)
                m_savedTasks[page] = taskId;
        }

        public void OpenFile(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        private void Add(IEnumerable<Type> types)
        {
            foreach (Type type in types)
            {
                var task = new UserTaskExtension(TaskProvider.GetTaskDescriptor(type));
                task.Initialize(m_workspace);
                m_pageTypes[task.Id] = type;
                m_tasks.Add(task);
            }
        }

        private bool IsOf(object page, Guid taskType)
        {
            Guid type;
            return m_openTasks.TryGetValue(page, out type) && type == taskType;
        }

        private static bool RunsIn(Type task, ApplicationType application)
        {
            var configuration = Configuration(task);
            var report = (ReportConfigurationAttribute)Attribute.GetCustomAttribute(task, typeof(ReportConfigurationAttribute), false);
            return (configuration == null || configuration.Applications.Contains(application))
                && (report == null || ((DefaultReportConfiguration)Activator.CreateInstance(report.ConfigurationType)).ShowInClients);
        }

        private static TaskConfigurationAttribute Configuration(Type page)
        {
            return (TaskConfigurationAttribute)Attribute.GetCustomAttribute(page, typeof(TaskConfigurationAttribute), false);
        }

        /// <summary>Shows in the monitor's window the page it makes active, whoever makes it so (this service, or a
        /// module that sets the page itself: 054's vault, 047's smart click).</summary>
        public void Watch(IMonitor monitor)
        {
            monitor.ActivePageChanged += (s, e) =>
            {
                foreach (PageLayoutBase open in monitor.Pages.OfType<PageLayoutBase>())
                    open.IsActive = open == e.NewPage;
                var layout = e.NewPage as PageLayoutBase;
                if (layout == null)
                    return;
                if (monitor.Window != null)
                    monitor.Window.Content = layout.View;
                layout.OnActivated(monitor);
            };
        }

        /// <summary>Makes the page the monitor's active page, in the workspace's active monitor.</summary>
        private void Show(IMonitor monitor, object page)
        {
            if (!monitor.Pages.Contains(page))
                monitor.Pages.Add(page);
            monitor.ActivePage = page;
            m_workspace.ActiveMonitor = monitor;
        }

        /// <summary>The monitor's active page when it is a monitoring task, else its first one, else a new one.</summary>
        private MonitoringPage MonitoringPageOf(IMonitor monitor)
        {
            if (monitor == null)
                return null;
            var page = monitor.ActivePage as MonitoringPage ?? monitor.Pages.OfType<MonitoringPage>().FirstOrDefault();
            if (page != null)
            {
                Show(monitor, page);
                return page;
            }

            return CreateTask(TaskGuids.Monitoring, monitor.Id) as MonitoringPage;
        }
    }
}
