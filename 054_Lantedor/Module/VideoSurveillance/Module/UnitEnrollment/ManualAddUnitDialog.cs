// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.UnitEnrollment
{
    public partial class ManualAddUnitDialog : System.Windows.Window
    {
    }
}
