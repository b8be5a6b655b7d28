// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Windows.Controls.Thumbnails
{
    public partial class ThumbnailStrip : System.Windows.Controls.UserControl
    {
    }
}
