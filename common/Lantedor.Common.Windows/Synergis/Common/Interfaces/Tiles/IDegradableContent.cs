// Written from its callers in 054 (the quality calibration lowers the quality of the tiles' contents that have a player).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IDegradableContent
    {
        /// <summary>The content's player whose quality can be lowered; null while it shows none.</summary>
        Lantedor.Sentinel.Common.Interfaces.Video.IQualityDegradable Degradable { get; }
    }
}
