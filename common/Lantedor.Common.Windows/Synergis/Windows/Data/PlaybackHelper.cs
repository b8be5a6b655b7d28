// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data
{
    public static class PlaybackHelper
    {
    }
}
