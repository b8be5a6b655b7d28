// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A sequence that runs on a server (a camera sequence), which a tile cannot unpack.</summary>
    public interface IRemoteSequenceableContent : ISequenceableContent
    {
    }
}
