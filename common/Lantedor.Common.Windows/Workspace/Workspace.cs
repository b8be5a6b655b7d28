using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Workspace
{
    /// <summary>The client application's workspace as every extension sees it.</summary>
    public interface IWorkspace
    {
        /// <summary>True once the host has loaded its modules and services.</summary>
        bool IsInitialized { get; }
        /// <summary>Raised once the host has loaded its modules and services (when IsInitialized turns true).</summary>
        event EventHandler<InitializedEventArgs> Initialized;
        /// <summary>True while logged on to a Directory.</summary>
        bool IsConnected { get; }
        IServiceRegistry Services { get; }
        /// <summary>The workspace's commands, by id.</summary>
        Lantedor.Workspace.Commands.ICommandManager CommandManager { get; }
        /// <summary>The workspace's options, by extension name.</summary>
        global::Lantedor.Workspace.Options.IWorkspaceOptions Options { get; }
        /// <summary>The components the modules registered, by category.</summary>
        Lantedor.Workspace.Components.IComponentManager Components { get; }
        /// <summary>The workspace's modules.</summary>
        Lantedor.Workspace.Modules.IModuleManager Modules { get; }
        /// <summary>Gets or sets the monitor the user works in.</summary>
        Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor ActiveMonitor { get; set; }
        /// <summary>The monitors of the workspace.</summary>
        IEnumerable<Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor> Monitors { get; }
        /// <summary>True when the workspace spans several monitors.</summary>
        bool IsMultipleMonitor { get; }

        /// <summary>Raised when the workspace closes (054's export and encryption dialogs close with it).</summary>
        event EventHandler Closing;
    }

    /// <summary>The workspace's services, found by their interface.</summary>
    public interface IServiceRegistry
    {
        /// <summary>The service implementing T, or null when none is registered.</summary>
        T Get<T>() where T : class;
        /// <summary>Adds a service; Get finds it by any interface or base type it has.</summary>
        void Register(object service);
    }

    /// <summary>Something the workspace initializes with itself once it is loaded.</summary>
    public interface IWorkspaceExtension
    {
        void Initialize(IWorkspace workspace);
    }

    /// <summary>The WPF application of a workspace (Security Desk, Config Tool); Parameters holds its parsed command line.</summary>
    public class WorkspaceApplication : Application
    {
        public object Parameters { get; set; }
    }
}

namespace Lantedor.Epsilon.Common.Interfaces.Workspace
{
    /// <summary>The workspace with its Directory connection, user privileges and monitors.</summary>
    public interface IWorkspace : Lantedor.Workspace.IWorkspace, Lantedor.Synergis.Common.Interfaces.IApplicationAware
    {
        IDatastoreProxy Proxy { get; }
        new ApplicationType ApplicationType { get; }
        IPrivileges Privileges { get; }
        event EventHandler IsMultipleMonitorPropertyChanged;
        /// <summary>Raised when the workspace has logged on to a Directory.</summary>
        event EventHandler<LoggedOnEventArgs> Connected;
        /// <summary>Raised when the connection to the Directory ends.</summary>
        event EventHandler<LoggedOffEventArgs> Disconnected;
    }

    /// <summary>The logged-on user's privileges.</summary>
    public partial interface IPrivileges
    {
        bool HasPrivilege(Guid privilege);
        /// <summary>True when the logged-on user holds the privilege on the entity.</summary>
        bool HasPrivilege(Guid entityGuid, Privilege privilege);
    }

    /// <summary>One monitor of the workspace and its window.</summary>
    public interface IMonitor
    {
        /// <summary>The monitor's id, the parent of the tasks opened in it.</summary>
        Guid Id { get; }
        /// <summary>Raised when the monitor shows another page.</summary>
        event EventHandler<Lantedor.Workspace.Monitors.ActivePageChangedEventArgs> ActivePageChanged;
        Window Window { get; }
        /// <summary>Gets or sets whether the monitor's layout (its tasks and their state) changed since it was saved.</summary>
        bool IsDirty { get; set; }
        /// <summary>Gets the pages (tasks) open in the monitor; 039's alert commands add the page they open.</summary>
        ICollection<object> Pages { get; }
        /// <summary>Gets or sets the page shown.</summary>
        object ActivePage { get; set; }
        /// <summary>True while the monitor opens its saved pages.</summary>
        bool IsLoadingPages { get; }
        /// <summary>The components the monitor shares between its pages, by type.</summary>
        Lantedor.Workspace.SharedComponents.ISharedComponentManager SharedComponents { get; }
        /// <summary>The number the monitor is selected by (a CCTV keyboard's or a matrix command's); 0 when it has none.</summary>
        int LogicalId { get; }
        /// <summary>Raised when the monitor's logical id changes.</summary>
        event EventHandler LogicalIdChanged;
        /// <summary>True for the workspace's active monitor (054's matrix commands look in the others' pages after it).</summary>
        bool IsActive { get; }
        /// <summary>The monitor's number in this client, which names its video synchronizer (054).</summary>
        int UniqueId { get; }

        /// <summary>Gets or sets the content a popup of the monitor shows (054's video viewer dialog), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent CurrentPopupContent { get; set; }
    }
}

namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
    /// <summary>A sub-task of a task (a tab of a configuration task), known by its global id.</summary>
    public interface ISubTaskExtension
    {
        Guid GlobalId { get; }
        /// <summary>Gets what the sub-task stands for in its page (a SubTask or an EntityType value), or null.</summary>
        object Tag { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>Creates and runs task pages.</summary>
    public interface IPageService
    {
        bool CanExecuteTask(Guid taskType);
        object CreateTask(Guid taskType, Guid parent, string name);
        object CreateTask(Guid taskType, Guid parent, string name, Lantedor.Epsilon.Common.Interfaces.Tasks.ISubTaskExtension subTask);
        /// <summary>Opens a task of the type in the monitor (the parent).</summary>
        object CreateTask(Guid taskType, Guid parent);
        /// <summary>Shows the content in a tile of the monitoring task.</summary>
        void DisplayContent(Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup content, bool displayOnMainDisplay, bool displayBorder);
        /// <summary>Shows the entities in tiles of the monitoring task.</summary>
        void DisplayEntities(IEnumerable<Guid> entities);

        /// <summary>Tells the other workstations which tile of the monitoring task is selected and what it shows (054's video content, when its mode changes).</summary>
        void UpdateCurrentTileContext();

        /// <summary>Brings forward the open task of this id; false when no such task is open (054's matrix commands).</summary>
        bool DisplayTask(Guid taskId);

        /// <summary>Opens the saved task of this id.</summary>
        void OpenTask(Guid taskId);

        /// <summary>Opens a new task of the type in the active monitor (054's vault opens a monitoring task for a file).</summary>
        Lantedor.Workspace.Pages.IPage CreateTask(Guid taskType);

        /// <summary>Opens the file as the system opens files of its kind (054's vault, when no task can show it).</summary>
        void OpenFile(string path);
    }

    /// <summary>The home page: its groups of saved tasks.</summary>
    public interface IHomeService
    {
        List<Lantedor.Synergis.Common.Interfaces.IUserTask> PrivateTaskGroup { get; }
        List<Lantedor.Synergis.Common.Interfaces.IUserTask> PublicTaskGroup { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>Describes a task type that a module registers.</summary>
    public interface ITaskDescriptor
    {
        Guid Identifier { get; }
        string Category { get; }
        int Order { get; }
        string Name { get; }
        string Description { get; }
        ImageSource Thumbnail { get; }
        Lantedor.TechnologyType Technology { get; }
        IList<string> SupportedEntityNames { get; }
        IList<string> SupportedRoleNames { get; }
        /// <summary>Null for tasks that are not configuration pages.</summary>
        IConfigurationPageDescriptor ConfigurationPageAttribute { get; }
    }

    public interface IConfigurationPageDescriptor
    {
        IEnumerable<Guid> GetAvailableSubTasks();
        IEnumerable<Enum> SupportedCustomItems { get; }
    }
}

namespace Lantedor.Platform.Interfaces.Home
{
    /// <summary>An item shown on the home page and in its search.</summary>
    public interface IHomeItem
    {
        List<string> Fields { get; }
        string HomeGroup { get; set; }
        string HomeHierarchy { get; }
        ImageSource HomeIcon { get; }
        Guid HomeId { get; }
        List<IHomeSubItem> HomeSubItems { get; }
        TechnologyType HomeTechnology { get; }
        bool IsFavorite { get; set; }
        bool IsValid { get; }
        int SearchRelevance { get; set; }
        bool Execute();
        bool Execute(IHomeSubItem subItem);
    }

    public interface IHomeSubItem
    {
        Guid Id { get; }
        string Name { get; }
    }
}

namespace Lantedor.Workspace.Pages
{
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Platform.Interfaces.Home;

    /// <summary>A sub-task of a task type, by its global id.</summary>
    public class SubTaskExtension : ISubTaskExtension
    {
        public SubTaskExtension(Guid globalId) { GlobalId = globalId; }
        public Guid GlobalId { get; private set; }
        /// <summary>Gets or sets what the sub-task stands for in its page (a SubTask or an EntityType value).</summary>
        public object Tag { get; set; }
    }

    /// <summary>A task type that the home page lists and the user starts.</summary>
    public abstract class TaskExtension : IWorkspaceExtension
    {
        public Guid Id { get; protected set; }
        public string Category { get; protected set; }
        public int Priority { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public ImageSource Icon { get; protected set; }
        public TechnologyType Technology { get; protected set; }
        public IList<string> SupportedEntityNames { get; protected set; }
        public IList<string> SupportedRoleNames { get; protected set; }
        /// <summary>Hidden tasks are not listed; a task is visible unless the host hides it.</summary>
        public bool IsVisible { get; set; } = true;
        public IWorkspace Workspace { get; private set; }

        public abstract bool CanExecute { get; }
        public abstract string DefaultTaskName { get; }
        public abstract bool IsValid { get; }
        public abstract IList<SubTaskExtension> SubTaskExtensions { get; }
        public abstract IList<string> SupportedCustomItemNames { get; }
        public abstract List<Guid> TaskTypes { get; }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public abstract bool Execute(string name);
        public abstract bool Execute(string name, ISubTaskExtension subTask);
    }
}

namespace Lantedor.Platform.Windows.Data
{
    public enum ApplicationMode
    {
        Legacy = 0,
        SecurityCenterCompact,
    }

    public class ApplicationModeInfo
    {
        public ApplicationModeInfo(ApplicationMode mode) { Mode = mode; }
        public ApplicationMode Mode { get; private set; }
    }

    /// <summary>The running platform application and the mode it was started in; null until the host sets it.</summary>
    public class PlatformApplication
    {
        public PlatformApplication(ApplicationMode mode) { Mode = new ApplicationModeInfo(mode); }
        public static PlatformApplication Current { get; set; }
        public ApplicationModeInfo Mode { get; private set; }
    }
}
