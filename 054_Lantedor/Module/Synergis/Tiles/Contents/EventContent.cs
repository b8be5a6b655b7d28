// Written from its callers in 054.
namespace Lantedor.Synergis.Tiles.Contents
{
    public abstract class EventContent
    {
    }
}
