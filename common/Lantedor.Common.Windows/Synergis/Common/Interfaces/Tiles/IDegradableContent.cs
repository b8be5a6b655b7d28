// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IDegradableContent
    {
        /// <summary>What lowers the content's quality when the machine is overloaded, or null (054's quality calibration).</summary>
        Lantedor.Sentinel.Common.Interfaces.Video.IQualityDegradable Degradable { get; }
    }
}
