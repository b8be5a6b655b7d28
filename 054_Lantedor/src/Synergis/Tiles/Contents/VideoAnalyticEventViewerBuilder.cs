/*
 * Component that adds a video analytic event view to the event viewer. It registers under the
 * event viewer plugin type and accepts only VideoAnalyticEventContent. Each CreateView call builds
 * a new viewer initialized with the component's workspace.
 */
using System;
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    public sealed class VideoAnalyticEventViewerBuilder : ComponentBase, IEventViewerPlugin
    {
        public override string Name
        {
            get { return "Video analytic event viewer builder"; }
        }

        public int Priority
        {
            get { return 0; }
        }

        public override Guid Type
        {
            get { return Common.Interfaces.Components.Components.EventViewerPlugin; }
        }

        public override Guid UniqueId
        {
            // A fixed id, so the component keeps the same identity every time it is created.
            get { return new Guid("{5CF84DFD-09FA-4FE7-922F-7F0DD2938651}"); }
        }

        public IEventViewerView CreateView()
        {
            VideoAnalyticEventViewer viewer = new VideoAnalyticEventViewer();
            viewer.Initialize(Workspace);
            return viewer;
        }

        public bool IsSupported(IEventContent content)
        {
            return content is VideoAnalyticEventContent;
        }

        public bool IsSupported(ITilePluginContext context)
        {
            // Never offered for tile plugin contexts.
            return false;
        }
    }
}
