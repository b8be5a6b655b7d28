// Written from its callers in 054 (the digital zoom control shows it while zoomed; the video content renders into
// its canvas).
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.DigitalZoom
{
    public partial class ZoomWindowView : System.Windows.Controls.UserControl
    {
        public ZoomWindowView()
        {
            Content = InternalCanvas;
        }

        /// <summary>The surface the zoomed video is rendered into.</summary>
        public Canvas InternalCanvas { get; } = new Canvas();
    }
}
