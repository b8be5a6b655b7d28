// Written from its callers in 054 (the live and playback popup names it).
namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public enum Focus
    {
    }
}
