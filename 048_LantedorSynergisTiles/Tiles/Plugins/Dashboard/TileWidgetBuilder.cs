// Written from its subclasses in 054 and 039 (the widgets listed under Components.TileWidgetBuilder).
using System;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Plugins.Dashboard
{
    /// <summary>A tile widget component: its header, which contents it follows, and the views it creates.</summary>
    public abstract class TileWidgetBuilder : ComponentBase, ITilePlugin<IDashboardViewerView>
    {
        public override Guid Type => Components.TileWidgetBuilder;

        public abstract string Header { get; }

        public virtual int Priority => 1000;

        public abstract bool IsSupported(ITilePluginContext context);

        public abstract IDashboardViewerView CreateView();
    }
}
