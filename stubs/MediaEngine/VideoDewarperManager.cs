// Stand-in for the media engine's dewarper (044's engine, not in the checkout): the dewarping lens types and their
// properties are the engine's, and none is known here (LensTypes lists none), so no lens has dewarping properties.
namespace Lantedor.Media.Video.Decoding
{
    using Lantedor.Codec.Dewarping.LensProperties;

    /// <summary>Gives the dewarping properties of a lens.</summary>
    public sealed class VideoDewarperManager
    {
        public static VideoDewarperManager Instance { get; } = new VideoDewarperManager();

        private VideoDewarperManager()
        {
        }

        /// <summary>The dewarping properties of the lens; null for a lens the dewarper does not know (every lens here).</summary>
        public ILensProperties GetLensProperties(Lantedor.VideoSurveillance.Common.ILens lens)
        {
            return lens == null ? null : GetLensProperties(lens.Configuration);
        }

        /// <summary>The dewarping properties of a lens configuration; null for one the dewarper does not know (every one here).</summary>
        public ILensProperties GetLensProperties(ILensConfiguration configuration)
        {
            return null;
        }
    }
}
