// Written from its callers in 054 (the PTZ video control, whose XAML holds it: the grip dragged to move the camera freely).
namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    public partial class PtzFreeLookGripper : System.Windows.Controls.Control
    {
    }
}
