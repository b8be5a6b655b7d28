// Written from its callers in 054 (a camera sequence shown in a tile: the sequence content builds one and the camera
// sub-content builder adds its cameras).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A sequence of cameras a tile cycles through.</summary>
    public interface ISequenceContent : ITileContentGroup
    {
    }
}
