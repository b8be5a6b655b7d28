// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.DigitalZoom
{
    public partial class ZoomWindowView : System.Windows.Controls.UserControl
    {
    }
}
