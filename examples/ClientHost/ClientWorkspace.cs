// The client application's workspace: its services, components, commands and modules, on a Directory connection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Commands;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Components;
using Lantedor.Workspace.Modules;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.SharedComponents;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    /// <summary>
    /// The workspace the modules see. Services are found by any type they have; components are listed by category in
    /// the order registered; a command id has the commands the modules registered, asked from the highest priority,
    /// the active page's among them; what none of them runs goes to the content group of the tile it is for.
    /// </summary>
    public class ClientWorkspace : IWorkspace, IServiceRegistry, IComponentManager, IModuleManager, ICommandManager, ICommandManagerContext, IPrivileges, IWorkspaceOptions
    {
        private readonly List<object> m_services = new List<object>();
        private readonly List<IComponent> m_components = new List<IComponent>();
        private readonly Dictionary<Guid, List<IWorkspaceCommand>> m_commands = new Dictionary<Guid, List<IWorkspaceCommand>>();
        private readonly List<IMonitor> m_monitors = new List<IMonitor>();
        private readonly List<ICommandManagerHandler> m_handlers = new List<ICommandManagerHandler>();
        private readonly List<object> m_inputManagers = new List<object>();
        private readonly List<IOptionsExtension> m_options = new List<IOptionsExtension>();
        private readonly List<ISharedComponent> m_sharedComponents = new List<ISharedComponent>();
        private int m_entity;
        private EntityType m_entityType;

        public ClientWorkspace(IDatastoreProxy proxy, ApplicationType applicationType)
        {
            Proxy = proxy;
            ApplicationType = applicationType;
            proxy.LoggedOn += (s, e) => Connected?.Invoke(this, e);
            proxy.LoggedOff += (s, e) => Disconnected?.Invoke(this, e);
        }

        public event EventHandler<InitializedEventArgs> Initialized;
        public event EventHandler<LoggedOnEventArgs> Connected;
        public event EventHandler<LoggedOffEventArgs> Disconnected;

        /// <summary>Raised when the workspace's main window closes.</summary>
        public event EventHandler Closing;

        /// <summary>Tells the workspace's listeners that it closes.</summary>
        public void Close() => Closing?.Invoke(this, EventArgs.Empty);

        public event EventHandler IsMultipleMonitorPropertyChanged { add { } remove { } }
        public event EventHandler Loaded;
        public bool IsLoaded { get; private set; }
        public event EventHandler<CommandInvalidatedEventArgs> CommandInvalidated;

        public IDatastoreProxy Proxy { get; private set; }
        public ApplicationType ApplicationType { get; private set; }
        public bool IsInitialized { get; private set; }
        public bool IsConnected { get { return Proxy.IsLoggedOn; } }
        public IServiceRegistry Services { get { return this; } }
        public ICommandManager CommandManager { get { return this; } }
        public IWorkspaceOptions Options { get { return this; } }
        public IComponentManager Components { get { return this; } }
        public IModuleManager Modules { get { return this; } }
        public IPrivileges Privileges { get { return this; } }
        public IMonitor ActiveMonitor
        {
            get { return m_activeMonitor; }
            set
            {
                var old = m_activeMonitor as ClientMonitor;
                if (old != null) old.IsActive = false;
                m_activeMonitor = value;
                var now = value as ClientMonitor;
                if (now != null) now.IsActive = true;
            }
        }
        private IMonitor m_activeMonitor;
        /// <summary>The monitoring page's tile menu, the one menu this host shows (made when first asked: its menus
        /// name WPF image types, which Mono cannot load).</summary>
        public CommandMenuCollection Menus { get { return m_menus ?? (m_menus = new CommandMenuCollection("Tile")); } }
        private CommandMenuCollection m_menus;
        public IEnumerable<IMonitor> Monitors { get { return m_monitors; } }
        public bool IsMultipleMonitor { get { return m_monitors.Count > 1; } }
        public ICommandManagerContext Context { get { return this; } }
        public bool IsLocal { get { return true; } }

        /// <summary>Options extensions by name: those the modules declare with [OptionExtension]; null for another name.</summary>
        public IOptionsExtension this[string name] { get { return m_options.FirstOrDefault(o => o.InternalName == name); } }
        T IWorkspaceOptions.Get<T>() { return m_options.OfType<T>().FirstOrDefault(); }
        /// <summary>Stores the settings of every options extension for the current user.</summary>
        void IWorkspaceOptions.Save() { m_options.ForEach(o => o.Save()); }

        /// <summary>Creates the options extensions among a module's classes, with the settings they stored.</summary>
        public void AddOptions(IEnumerable<Type> types)
        {
            foreach (Type type in types.Where(t => t.IsDefined(typeof(Lantedor.Windows.Data.Options.OptionExtensionAttribute), false)))
            {
                var extension = (IOptionsExtension)Activator.CreateInstance(type);
                ((IWorkspaceExtension)extension).Initialize(this);
                extension.Load();
                m_options.Add(extension);
            }
        }

        /// <summary>Creates the shared components among a module's classes (054's VideoSynchronizer), one a class, initialized
        /// with the workspace as the module's components are; the monitors hand them out by type. The host has one
        /// monitor, so a component of a monitor's session is the workspace's too.</summary>
        public void AddSharedComponents(IEnumerable<Type> types)
        {
            foreach (Type type in types)
            {
                var component = (ISharedComponent)Activator.CreateInstance(type);
                (component as IWorkspaceExtension)?.Initialize(this);
                m_sharedComponents.Add(component);
            }
        }

        /// <summary>The shared components of the type.</summary>
        internal IEnumerable<ISharedComponent> SharedComponentsOf(Guid type)
        {
            return m_sharedComponents.Where(c => c.Type == type);
        }

        /// <summary>The pages of the options dialog, under the names of their extensions.</summary>
        public List<KeyValuePair<string, IOptionsPage>> CreateOptionPages()
        {
            return m_options.SelectMany(o => o.CreatePages().Select(p => new KeyValuePair<string, IOptionsPage>(o.InternalName, p))).ToList();
        }

        /// <summary>Registers the workspace's own commands (WorkspaceCommands): each is run by the active page.</summary>
        public void RegisterPageCommands()
        {
            foreach (FieldInfo field in typeof(WorkspaceCommands).GetFields(BindingFlags.Public | BindingFlags.Static))
                Register(new PageCommand(this, (Guid)field.GetValue(null), field.Name));
        }

        public void AddMonitor(IMonitor monitor)
        {
            var clientMonitor = monitor as ClientMonitor;
            if (clientMonitor != null)
                clientMonitor.Workspace = this;
            m_monitors.Add(monitor);
            if (ActiveMonitor == null)
                ActiveMonitor = monitor;
        }

        /// <summary>Tells the modules that every one of them is loaded, then that the workspace is up.</summary>
        public void CompleteInitialization()
        {
            IsLoaded = true;
            Loaded?.Invoke(this, EventArgs.Empty);
            IsInitialized = true;
            Initialized?.Invoke(this, new InitializedEventArgs());
        }

        public T Get<T>() where T : class
        {
            return m_services.OfType<T>().FirstOrDefault();
        }

        public void Register(object service)
        {
            m_services.Add(service);
        }

        public ReadOnlyCollection<IComponent> this[Guid type]
        {
            get { return m_components.Where(c => c.Type == type).ToList().AsReadOnly(); }
        }

        public void Register(IComponent component)
        {
            if (m_components.All(c => c.UniqueId != component.UniqueId))
                m_components.Add(component);
        }

        IWorkspaceCommand ICommandManager.this[Guid commandId]
        {
            get
            {
                List<IWorkspaceCommand> commands;
                return m_commands.TryGetValue(commandId, out commands) ? commands[0] : null;
            }
        }

        public void Register(IWorkspaceCommand command)
        {
            List<IWorkspaceCommand> commands;
            if (!m_commands.TryGetValue(command.Id, out commands))
                m_commands[command.Id] = commands = new List<IWorkspaceCommand>();
            commands.Add(command);
            commands.Sort((a, b) => Priority(b).CompareTo(Priority(a)));
        }

        public void ExecuteCommand(Guid commandId, object parameter = null)
        {
            ExecuteCommand(commandId, parameter, (object)null);
        }

        /// <summary>Runs the command through the registered commands; what none ran goes to the content group of the
        /// tile it is for (see TileContentOf), then to the handlers a module added.</summary>
        public void ExecuteCommand(Guid commandId, object parameter, object context)
        {
            var args = new ExecuteCommandEventArgs(parameter, context);
            foreach (IWorkspaceCommand command in CommandsOf(commandId))
            {
                command.Execute(args);
                if (args.Handled)
                    break;
            }
            IWorkspaceCommand first = ((ICommandManager)this)[commandId];
            ICommandThunk content = args.Handled ? null : TileContentOf(context);
            if (content != null)
                content.ExecuteCommand(first, args);
            // What no registered command nor content ran goes to the handlers a module added (an analog monitor controller).
            foreach (ICommandManagerHandler handler in m_handlers.ToList())
            {
                if (args.Handled || first == null)
                    break;
                handler.ExecuteCommand(first, args);
            }
        }

        public IReadOnlyDictionary<Guid, IWorkspaceCommand> Commands
        {
            get { return m_commands.ToDictionary(pair => pair.Key, pair => pair.Value[0]); }
        }

        public void AddCommandHandler(ICommandManagerHandler handler)
        {
            if (!m_handlers.Contains(handler))
                m_handlers.Add(handler);
        }

        public void RemoveCommandHandler(ICommandManagerHandler handler)
        {
            m_handlers.Remove(handler);
        }

        /// <summary>The host has no gesture input of its own: the inputs are kept, their gestures run commands by id.</summary>
        public void RegisterInputManager(object inputManager)
        {
            if (!m_inputManagers.Contains(inputManager))
                m_inputManagers.Add(inputManager);
        }

        public void UnregisterInputManager(object inputManager)
        {
            m_inputManagers.Remove(inputManager);
        }

        public int Entity
        {
            get { return m_entity; }
            set
            {
                if (m_entity == value)
                    return;
                m_entity = value;
                EntityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public EntityType EntityType
        {
            get { return m_entityType; }
            set
            {
                if (m_entityType == value)
                    return;
                m_entityType = value;
                EntityTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Monitor { get; set; }

        public int Tile { get; set; }

        public event EventHandler EntityChanged;

        public event EventHandler EntityTypeChanged;

        /// <summary>A command for every tile (AllTiles, ActivePage, Global: the "...All" commands) is run by the active
        /// page's synchronized handlers; one of a tile's scope (SelectedTile, ActiveTile, ContextMenu, ShortCut, Ribbon) that
        /// no registered command runs goes to the content group of the active page's selected tile.</summary>
        public void ExecuteCommand(Guid commandId, object parameter, CommandScope scope)
        {
            ExecuteCommand(commandId, parameter, (object)null);
        }

        /// <summary>Asks the registered commands, then, when none answered, the content group of the tile the command
        /// is for (see TileContentOf).</summary>
        public EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object parameter, object context = null)
        {
            var args = new EvaluateCommandEventArgs(parameter);
            foreach (IWorkspaceCommand command in CommandsOf(commandId))
            {
                command.Evaluate(args);
                if (args.Handled)
                    break;
            }
            ICommandThunk content = args.Handled ? null : TileContentOf(context);
            if (content != null)
                content.EvaluateCommand(((ICommandManager)this)[commandId], args);
            return args;
        }

        /// <summary>The content a command of a tile is for: the content group of the context's tile (a tile's state, its
        /// content group, or a content itself: a tile button passes its content), else of the active page's selected
        /// tile; null when that tile shows nothing. A group handles its own commands (a door, an area) and passes the
        /// others on to its current content.</summary>
        private ICommandThunk TileContentOf(object context)
        {
            if (context == null)
            {
                var page = ActiveMonitor == null ? null : ActiveMonitor.ActivePage as ITileLayout;
                context = page == null ? null : page.SelectedState;
            }
            var state = context as ITileState;
            return state != null ? state.Content : context as ICommandThunk;
        }

        public void InvalidateCommand(Guid commandId, object parameter = null)
        {
            CommandInvalidated?.Invoke(this, new CommandInvalidatedEventArgs(commandId, parameter));
        }

        public void UpdateContext()
        {
            foreach (ICommandManagerHandler handler in m_handlers.ToList())
                handler.UpdateCommandContext(this);
            foreach (Guid id in m_commands.Keys.ToList())
                InvalidateCommand(id);
        }

        public bool HasPrivilege(Guid privilege)
        {
            var user = Proxy.EntityManager.GetEntity<Lantedor.Directory.StandIn.BOUser>(Proxy.CurrentUserGuid);
            return user != null && (user.IsAdministrator || user.Privileges.Contains(privilege));
        }

        /// <summary>The user's privilege on an entity, as the Directory grants it: the user (or a group of it) holds the
        /// privilege and may see the entity's partitions.</summary>
        public bool HasPrivilege(Guid entityGuid, Privilege privilege)
        {
            return Proxy.SecurityManager.IsPrivilegeGranted(privilege.Id, Proxy.CurrentUserGuid, entityGuid);
        }

        /// <summary>The Directory file names no access level per entity: an entity that exists in a partition the user may
        /// see is reached at every level.</summary>
        public bool HasPrivilege(Guid entityGuid, EntityAccessLevel accessLevel)
        {
            return Proxy.EntityManager.EntityExist(entityGuid) && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(accessLevel, entityGuid);
        }

        public bool HasPrivileges(params Privilege[] privileges)
        {
            return privileges.All(p => HasPrivilege(p.Id));
        }

        /// <summary>The Directory file names no privilege per action type: only an administrator may run actions.</summary>
        public bool HasPrivilege(ActionType actionType)
        {
            var user = Proxy.EntityManager.GetEntity<Lantedor.Directory.StandIn.BOUser>(Proxy.CurrentUserGuid);
            return user != null && user.IsAdministrator;
        }

        /// <summary>The Directory file names no privilege per entity: the action type's decides.</summary>
        public bool HasPrivilege(Guid entityGuid, ActionType actionType)
        {
            return HasPrivilege(actionType);
        }

        /// <summary>The Directory file names no privilege per entity type: none is found.</summary>
        public bool GetAccessLevelOnEntityType(EntityAccessLevel accessLevel, EntityType entityType, out Guid privilege)
        {
            privilege = Guid.Empty;
            return false;
        }

        /// <summary>The Directory file names no privilege per entity type: only an administrator may create entities.</summary>
        public bool IsEntityCreationEnabled(EntityType entityType)
        {
            Guid privilege;
            if (GetAccessLevelOnEntityType(EntityAccessLevel.Add, entityType, out privilege))
                return HasPrivilege(privilege);
            var user = Proxy.EntityManager.GetEntity<Lantedor.Directory.StandIn.BOUser>(Proxy.CurrentUserGuid);
            return user != null && user.IsAdministrator;
        }

        /// <summary>The partitions the user may see, when it holds the privilege; none otherwise.</summary>
        public void GetPartitionsWithPrivilege(Guid privilege, out ICollection<Guid> partitions)
        {
            partitions = Proxy.SecurityManager.GetAllPartitions(privilege);
        }

        private static int Priority(IWorkspaceCommand command)
        {
            var workspaceCommand = command as WorkspaceCommand;
            return workspaceCommand == null ? 0 : workspaceCommand.Priority;
        }

        private IEnumerable<IWorkspaceCommand> CommandsOf(Guid commandId)
        {
            List<IWorkspaceCommand> commands;
            return m_commands.TryGetValue(commandId, out commands) ? commands.ToList() : new List<IWorkspaceCommand>();
        }

        /// <summary>A workspace command that the active page runs (the tile pages handle the tile commands).</summary>
        private sealed class PageCommand : IWorkspaceCommand
        {
            private readonly ClientWorkspace m_workspace;

            public PageCommand(ClientWorkspace workspace, Guid id, string name)
            {
                m_workspace = workspace;
                Id = id;
                Name = name;
            }

            public Guid Id { get; private set; }
            public string Name { get; private set; }
            public System.Windows.Media.ImageSource Icon { get { return null; } }
            public CommandScope Scope { get { return CommandScope.Workspace; } }
            public List<System.Windows.Input.InputGesture> InputGestures { get; } = new List<System.Windows.Input.InputGesture>();

            public void Evaluate(EvaluateCommandEventArgs args)
            {
                ICommandThunk page = ActivePage();
                if (page != null)
                    page.EvaluateCommand(this, args);
            }

            public void Execute(ExecuteCommandEventArgs args)
            {
                ICommandThunk page = ActivePage();
                if (page != null)
                    page.ExecuteCommand(this, args);
            }

            private ICommandThunk ActivePage()
            {
                return m_workspace.ActiveMonitor == null ? null : m_workspace.ActiveMonitor.ActivePage as ICommandThunk;
            }
        }
    }

    /// <summary>A monitor of the workspace: its window and the pages open in it.</summary>
    public class ClientMonitor : IMonitor, ISharedComponentManager
    {
        private readonly List<object> m_pages = new List<object>();

        public ClientMonitor(Window window)
        {
            Window = window;
        }

        private object m_activePage;

        public Guid Id { get; } = Guid.NewGuid();
        public event EventHandler<Lantedor.Workspace.Monitors.ActivePageChangedEventArgs> ActivePageChanged;
        public Window Window { get; private set; }
        public bool IsDirty { get; set; }
        public ICollection<object> Pages { get { return m_pages; } }
        public object ActivePage
        {
            get { return m_activePage; }
            set
            {
                object old = m_activePage;
                m_activePage = value;
                if (old != value && ActivePageChanged != null) ActivePageChanged(this, new Lantedor.Workspace.Monitors.ActivePageChangedEventArgs(old, value));
            }
        }
        public bool IsLoadingPages { get { return false; } }
        public ISharedComponentManager SharedComponents { get { return this; } }

        /// <summary>The workspace's shared components of the type (none before the monitor is added to a workspace).</summary>
        public IEnumerable<ISharedComponent> this[Guid type]
        {
            get { return Workspace == null ? Enumerable.Empty<ISharedComponent>() : Workspace.SharedComponentsOf(type); }
        }

        /// <summary>The workspace the monitor was added to.</summary>
        internal ClientWorkspace Workspace { get; set; }

        public void Open(object page)
        {
            m_pages.Add(page);
            ActivePage = page;
        }

        private int m_logicalId;

        /// <summary>The number the workstation's configuration gives the monitor; 0 (none) until it is set.</summary>
        public int LogicalId
        {
            get { return m_logicalId; }
            set
            {
                if (m_logicalId == value) return;
                m_logicalId = value;
                LogicalIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler LogicalIdChanged;

        /// <summary>True while the workspace shows this monitor as its active one.</summary>
        public bool IsActive { get; internal set; }

        private static int s_monitorCount;

        /// <summary>The monitor's number in this client: 1 for the first monitor created.</summary>
        public int UniqueId { get; } = System.Threading.Interlocked.Increment(ref s_monitorCount);
        /// <summary>Gets or sets the content a popup of the monitor shows, or null.</summary>
        public Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent CurrentPopupContent { get; set; }
    }
}
