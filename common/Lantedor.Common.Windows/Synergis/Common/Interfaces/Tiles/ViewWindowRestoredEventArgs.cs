// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class ViewWindowRestoredEventArgs : System.EventArgs
    {
    }
}
