// Written from its callers in 054 (the motion view, whose XAML holds it: the motion blocks drawn over the video).
namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public partial class VisualMotionMap : System.Windows.Controls.Control
    {
    }
}
