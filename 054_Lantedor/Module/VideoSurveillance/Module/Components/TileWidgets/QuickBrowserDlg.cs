// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    public partial class QuickBrowserDlg : System.Windows.Window
    {
    }
}
