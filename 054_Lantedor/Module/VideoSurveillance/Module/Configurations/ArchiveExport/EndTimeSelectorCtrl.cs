// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveExport
{
    public partial class EndTimeSelectorCtrl : System.Windows.Controls.UserControl
    {
    }
}
