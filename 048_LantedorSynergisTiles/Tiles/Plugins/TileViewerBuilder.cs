// Written from its subclasses in 054 and 039 (the viewers listed under Components.TileViewBuilder) and 048's Tile.
using System;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Plugins
{
    /// <summary>A tile viewer component: it says which contents it shows and creates the views that show them.</summary>
    public abstract class TileViewerBuilder : ComponentBase, ITileViewer
    {
        public override Guid Type => Components.TileViewBuilder;

        /// <summary>Lower priorities are tried first; a builder that says nothing comes after those that do.</summary>
        public virtual int Priority => 1000;

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        public abstract bool IsSupported(ITilePluginContext context);

        public abstract ITileViewerView CreateView();
    }
}
