// Written from its callers in 054 (VideoAnalyticEventViewerBuilder): the view of a video analytic event in a tile.
// Its plainest form: the event's snapshot, read from the content the tile gives it as its data context.
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Components;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public class VideoAnalyticEventViewer : UserControl, IEventViewerView
    {
        public VideoAnalyticEventViewer()
        {
            var snapshot = new Image();
            snapshot.SetBinding(Image.SourceProperty, new Binding("Snapshot"));
            Content = snapshot;
        }

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }
    }
}
