// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    public partial class TileVideoPreview : System.Windows.Controls.UserControl
    {
    }
}
