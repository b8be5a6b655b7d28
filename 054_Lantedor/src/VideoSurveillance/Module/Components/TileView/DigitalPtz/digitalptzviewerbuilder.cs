/*
 * Registers the digital PTZ viewer for tiles: each CreateView returns a new initialized
 * DigitalPtzViewer, and only video content is supported.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    public sealed class DigitalPtzViewerBuilder : TileViewerBuilder
    {
        public override String Name => "Digital PTZ viewer";

        public override Int32 Priority => 110;

        public override Guid UniqueId => new Guid("{CFBF0176-2790-4DA8-96D0-5267EB836A53}");

        public override ITileViewerView CreateView()
        {
            var viewer = new DigitalPtzViewer();
            viewer.Initialize(Workspace);
            return viewer;
        }

        public override Boolean IsSupported(ITilePluginContext context)
        {
            // Any content that is not IVideoContent, including null content, is rejected.
            return context.Content is IVideoContent;
        }
    }
}
