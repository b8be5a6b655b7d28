// The client host: ClientHost.exe DIRECTORY.xml USER PASSWORD [MODULE.dll...]
// Connects to the Directory stand-in, loads the modules, and opens the monitoring page (a TileLayout) in a window.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace ClientHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ClientHost DIRECTORY.xml USER PASSWORD [MODULE.dll...]");
                return 2;
            }

            DirectoryServer directory = DirectoryServer.Load(args[0]);
            DirectoryProxy proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            workspace.RegisterPageCommands();
            FeatureAvailabilityManager.Instance.Initialize(workspace);
            // The map library (047) reads the map licence through the logged-on connection.
            Lantedor.Platform.Maps.Controls.MappingHelper.Instance.Initialize(proxy);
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

            workspace.Register(new UnitEnrollmentService(workspace, Console.Out));
            ModuleLoader.Load(workspace, args.Skip(3).Select(Assembly.LoadFrom), Console.Out);
            OptionsDialog.Attach(workspace, window);

            var layout = new TileLayout();
            layout.Initialize(workspace);
            monitor.Open(layout);
            window.Content = CreateTiles(workspace, layout);
            return app.Run(window);
        }

        /// <summary>The tiles of the page: one a state, in the grid of its pattern.</summary>
        private static UniformGrid CreateTiles(ClientWorkspace workspace, TileLayout layout)
        {
            var grid = new UniformGrid { Rows = layout.Pattern.Rows, Columns = layout.Pattern.Columns };
            for (int i = 0; i < layout.Pattern.Count && i < layout.States.Count; i++)
            {
                var tile = new Tile { Layout = layout, State = (TileState)layout.States[i] };
                tile.Initialize(workspace);
                grid.Children.Add(tile);
            }

            return grid;
        }
    }
}
