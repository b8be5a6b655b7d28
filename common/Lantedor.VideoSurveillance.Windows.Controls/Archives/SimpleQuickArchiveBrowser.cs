// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Windows.Controls.Archives
{
    public partial class SimpleQuickArchiveBrowser : System.Windows.Controls.UserControl
    {
    }
}
