// Written from its callers in 054 (the video viewer dialog and overlay merge their video content into a new group
// as displayable content): the content merged must be a tile content. An extension, so that a content that is
// both keeps calling the group's own Merge.
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    public static class TileContentGroupExtensions
    {
        public static void Merge(this TileContentGroup group, IContent content)
        {
            group.Merge((ITileContent)content);
        }
    }
}
