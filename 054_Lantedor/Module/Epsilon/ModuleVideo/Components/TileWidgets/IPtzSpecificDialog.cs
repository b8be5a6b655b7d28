// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    public interface IPtzSpecificDialog
    {
    }
}
