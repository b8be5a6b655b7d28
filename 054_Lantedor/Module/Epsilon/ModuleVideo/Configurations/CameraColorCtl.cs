// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public partial class CameraColorCtl : System.Windows.Controls.UserControl
    {
    }
}
