// Written from its callers in 054 (the initial configuration wizard, whose XAML holds it: the cameras' user and password).
namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public partial class CamerasSecurityControl : System.Windows.Controls.UserControl
    {
    }
}
