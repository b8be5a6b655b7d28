// The client host: ClientHost.exe DIRECTORY.xml USER PASSWORD [MODULE.dll...] [--app APPLICATION] [--task NAME|ID] [--tile NAME]
//     [--command NAME]
// Connects to the Directory stand-in as the application (SecurityDesk unless --app names another ApplicationType), loads
// the modules (an assembly without one, a report library such as 040, gives its reports as tasks), lists the tasks of the
// application (and the host's map task, MapPage), and opens the monitoring page in a window; --tile shows the entity of
// that name in a tile of it, --task opens the task of that id or name (its own or its page or report class's; a module's
// page that is not discoverable too, unlisted) over it, --command runs the workspace command of that name (a
// WorkspaceCommands field: BrowseVault) as its menu item would, when it can run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Pages;

namespace ClientHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var modules = new List<string>();
            var application = ApplicationType.SecurityDesk;
            string task = null, tile = null, command = null;
            for (int i = 3; i < args.Length; i++)
            {
                if (args[i] == "--app" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out application))
                    i++;
                else if (args[i] == "--task" && i + 1 < args.Length)
                    task = args[++i];
                else if (args[i] == "--tile" && i + 1 < args.Length)
                    tile = args[++i];
                else if (args[i] == "--command" && i + 1 < args.Length)
                    command = args[++i];
                else if (args[i].StartsWith("--", StringComparison.Ordinal))
                    return Usage();
                else
                    modules.Add(args[i]);
            }

            if (args.Length < 3)
                return Usage();

            DirectoryServer directory = DirectoryServer.Load(args[0], BOMap.Creators);
            // Connected with the UI thread's dispatcher context in place: the proxy's updates and events run on that thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
            DirectoryProxy proxy = directory.Connect(application);
            var workspace = new ClientWorkspace(proxy, application);
            workspace.RegisterPageCommands();
            var pages = new PageService(workspace);
            var contents = new TileContentBuilderService(workspace);
            workspace.Register(pages);
            workspace.Register(contents);
            var actions = new ContextualActionsService(workspace);
            workspace.Register(actions);
            var maps = new MapService(workspace);
            workspace.Register(maps);
            FeatureAvailabilityManager.Instance.Initialize(workspace);
            // The map library (047) reads the map licence through the logged-on connection.
            Lantedor.Platform.Maps.Controls.MappingHelper.Instance.Initialize(proxy);
            // The client process's own service domain, where services run out of process (054's CCTV keyboard bridge).
            var portal = new Lantedor.ServiceModel.ServicePortal();
            Lantedor.ServiceModel.Publishing.Core.GlobalServiceHost.SetServiceDomain(portal.AddHost(Guid.NewGuid()).GetOrCreateServiceDomain(
                new Lantedor.ServiceModel.ServiceDomainCreationInfo(Lantedor.ServiceModel.ServiceInterfaces.AssemblySet.DefaultId, "ClientHost", Lantedor.ServiceModel.LoadingStrategyType.Dynamic, null)));
            if (!proxy.Logon(args[1], args[2]))
            {
                Console.Error.WriteLine("logon refused");
                return 1;
            }

            var app = new Application();
            var window = new Window { Title = "Monitoring", Width = 1024, Height = 768 };
            window.Closing += (s, e) => workspace.Close();
            var monitor = new ClientMonitor(window);
            workspace.AddMonitor(monitor);
            pages.Watch(monitor);

            var assemblies = modules.Select(Assembly.LoadFrom).ToList();
            workspace.Register(new UnitEnrollmentService(workspace, Console.Out));
            var loaded = ModuleLoader.Load(workspace, assemblies, Console.Out);
            OptionsDialog.Attach(workspace, window);
            contents.Add(loaded);
            pages.Add(loaded);
            actions.Add(loaded);
            maps.Add(loaded);
            pages.AddMapTask();
            foreach (Assembly library in assemblies.Where(a => !a.GetTypes().Any(t => typeof(ModuleBase).IsAssignableFrom(t))))
                pages.AddReports(library);
            foreach (TaskExtension each in pages.Tasks)
                Console.WriteLine("task {0} {1}", each.Id, each.Name);

            pages.CreateTask(TaskGuids.Monitoring, monitor.Id);
            if (tile != null)
            {
                BOEntity entity = directory.FindByName(tile);
                if (entity == null)
                {
                    Console.Error.WriteLine("no entity is named " + tile);
                    return 1;
                }

                pages.DisplayEntities(new[] { entity.EntityGuid });
            }

            if (task != null)
            {
                TaskExtension found = pages.FindTask(task);
                if (found == null || !found.Execute(found.Name))
                {
                    Console.Error.WriteLine("the application has no task {0} it can open", task);
                    return 1;
                }
            }

            if (command != null)
            {
                FieldInfo field = typeof(WorkspaceCommands).GetField(command, BindingFlags.Public | BindingFlags.Static);
                if (field == null || !workspace.EvaluateCommand((Guid)field.GetValue(null), null).CanExecute)
                {
                    Console.Error.WriteLine("no command {0} can run", command);
                    return 1;
                }

                workspace.ExecuteCommand((Guid)field.GetValue(null));
            }

            return app.Run(window);
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: ClientHost DIRECTORY.xml USER PASSWORD [MODULE.dll...] [--app APPLICATION] [--task NAME|ID] [--tile NAME] [--command NAME]");
            return 2;
        }
    }
}
