// Written from its callers in 054.
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Synergis.Common.XmlBusinessObjects;

namespace Lantedor.VideoSurveillance.Common
{
    /// <summary>A camera's lens: its type and the dewarping configuration of that type.</summary>
    public interface ILens
    {
        LensType Type { get; }

        /// <summary>The lens type's own configuration; null when it has none.</summary>
        ILensConfiguration Configuration { get; }

        /// <summary>The lens as text (the hardware page compares two lenses by it).</summary>
        string Serialize();
    }
}
