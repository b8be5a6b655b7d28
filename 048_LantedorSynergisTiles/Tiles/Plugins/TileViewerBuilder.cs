// Written from its subclasses in 039 and 054 (the tile viewers of the modules) and its caller in 048 (Tile.LoadPlugins,
// which lists the components of the TileViewBuilder category).
using System;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Plugins
{
    /// <summary>A tile viewer component: it says which contents it shows and creates the view it shows them in.</summary>
    public abstract class TileViewerBuilder : ComponentBase, ITileViewer
    {
        public sealed override Guid Type
        {
            get { return Components.TileViewBuilder; }
        }

        /// <summary>Gets the priority of the viewer: lower priorities are tried and drawn first.</summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        /// <summary>Gets the workspace's connection to the Directory (054's builders look the contents' cameras up in it).</summary>
        public IDatastoreProxy Proxy
        {
            get { return Workspace == null ? null : Workspace.Proxy; }
        }

        public abstract bool IsSupported(ITilePluginContext context);

        public abstract ITileViewerView CreateView();
    }
}
