// The client application's map task: the page that holds the map library's (047) map host, initialized with the
// workspace and opened on the map the Directory names for the user (the user's DefaultMap, else the world map). The map
// canvas loads it only when the licence covers its kind of map: the Directory stand-in licenses none, so the canvas shows
// the licence's refusal.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Synergis.Windows.Data.Layouts;

namespace ClientHost
{
    [Task("{3b8f2d61-5c4a-4e97-a1d0-7e6b9c2f4a58}", 0, "{00000000-0000-0000-0000-000000000000}", null, null, 0, false)]
    public class MapPage : PageLayoutBase, Lantedor.Workspace.Pages.IPage
    {
        /// <summary>The map host of the page, made when the page is initialized.</summary>
        public MapHost MapHost { get; private set; }

        /// <summary>Creates the map host with the workspace and opens the user's map in it.</summary>
        public override void Initialize()
        {
            base.Initialize();
            MapHost = new MapHost();
            MapHost.Initialize(Workspace);
            MapHost.LoadDefaultSystemMap();
        }

        protected override UIElement CreateView()
        {
            return MapHost;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && MapHost != null)
                MapHost.Dispose();
            base.Dispose(disposing);
        }
    }
}
