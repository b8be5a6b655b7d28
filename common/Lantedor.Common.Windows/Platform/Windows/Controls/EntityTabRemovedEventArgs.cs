// Written from its callers in 054.
namespace Lantedor.Platform.Windows.Controls
{
    public class EntityTabRemovedEventArgs : System.EventArgs
    {
    }
}
