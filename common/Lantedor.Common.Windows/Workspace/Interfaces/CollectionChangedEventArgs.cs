// Written from its callers in 054.
namespace Lantedor.Workspace.Interfaces
{
    public class CollectionChangedEventArgs : System.EventArgs
    {
    }
}
