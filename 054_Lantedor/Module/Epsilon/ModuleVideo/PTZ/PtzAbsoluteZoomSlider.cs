// Written from its callers in 054 (the PTZ video control, whose XAML holds it: the slider of the camera's absolute zoom).
namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    public partial class PtzAbsoluteZoomSlider : System.Windows.Controls.Control
    {
    }
}
