// Written from its callers in 054.
namespace Lantedor.Platform.Windows.Controls.Metadata
{
    public partial class AuditMetadataView : System.Windows.Controls.UserControl
    {
    }
}
