// Written from its callers in 054.
namespace Lantedor.Platform.Windows.Controls
{
    public partial class OnlineWindow : System.Windows.Window
    {
    }
}
