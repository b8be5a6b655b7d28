// Written from its callers in 039: an asset's event shown in a tile.
namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    public interface IAssetEventContent : Lantedor.Synergis.Common.Interfaces.Tiles.IEventContent
    {
    }
}
