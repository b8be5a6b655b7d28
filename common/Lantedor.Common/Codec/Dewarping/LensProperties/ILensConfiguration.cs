// Written from its callers in 054 (moved here from the media engine stand-in, so that the camera's lens, a Directory
// entity's member, can hold it).
namespace Lantedor.Codec.Dewarping.LensProperties
{
    public interface ILensConfiguration
    {
        /// <summary>The viewing modes the lens's configuration offers (054's camera widget lists them).</summary>
        System.Collections.Generic.IEnumerable<ViewingMode> GetSupportedViewingModes();
    }
}
