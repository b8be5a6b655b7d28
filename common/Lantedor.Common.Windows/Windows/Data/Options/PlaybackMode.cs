// Written from its callers in 054.
namespace Lantedor.Windows.Data.Options
{
    public class PlaybackMode
    {
    }
}
