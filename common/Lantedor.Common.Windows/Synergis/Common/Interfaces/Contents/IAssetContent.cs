// Written from its callers in 039: an asset shown in a tile, with its name, description and photo.
namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    public interface IAssetContent : Lantedor.Synergis.Common.Interfaces.Contents.IEntityContent
    {
        string Name { get; }

        string Description { get; }

        System.Windows.Media.ImageSource Photo { get; }
    }
}
