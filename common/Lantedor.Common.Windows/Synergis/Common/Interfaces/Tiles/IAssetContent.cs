// Written from its callers in 039: an asset shown in a tile, with its name, description and photo (the asset viewer,
// which imports the tiles' namespace only, and the asset content).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IAssetContent : Lantedor.Synergis.Common.Interfaces.Contents.IEntityContent
    {
        string Name { get; }

        string Description { get; }

        System.Windows.Media.ImageSource Photo { get; }
    }
}
