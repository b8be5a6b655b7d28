// Written from its callers in 054 (the digital zoom viewer, whose XAML holds it).
namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public partial class DigitalZoomCtl : System.Windows.Controls.UserControl
    {
    }
}
