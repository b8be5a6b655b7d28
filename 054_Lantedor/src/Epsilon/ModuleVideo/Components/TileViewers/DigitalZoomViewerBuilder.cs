using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Builds the digital zoom viewer. It accepts any video content, with no PTZ, camera or
    /// privilege check.
    /// </summary>
    public sealed class DigitalZoomViewerBuilder : TileViewerBuilder
    {
        /// <summary>
        /// Gets the name of the view. Can be used for display purposes.
        /// </summary>
        public override string Name
        {
            get { return "Digital zoom viewer"; }
        }

        /// <summary>
        /// Gets a number used to sort viewers. Higher numbers will be give priority on smaller numbers.
        /// </summary>
        public override int Priority
        {
            // Lowest priority of the builders here: PTZ is 110, tailing 130 and the video controls
            // 200.
            get { return 100; }
        }

        /// <summary>
        /// Gets the unique id that will identify this tile viewer.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{F57BBA25-9E99-4466-B392-74211C8097BD}"); }
        }

        /// <summary>
        /// Creates the view used to visualize the tile content.
        /// </summary>
        /// <returns>A new tile content control view.</returns>
        public override ITileViewerView CreateView()
        {
            var digitalZoomViewer = new DigitalZoomViewer();
            digitalZoomViewer.Initialize(Workspace);
            return digitalZoomViewer;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            // Null content fails the type test, so an empty tile is never supported.
            return context.Content is IVideoContent;
        }
    }
}
