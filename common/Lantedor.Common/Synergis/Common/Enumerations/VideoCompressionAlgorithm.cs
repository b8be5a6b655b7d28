// Written from its callers in 054 (the motion detection and stream pages check a stream's codec): the values they name.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The codec of a video stream.</summary>
    public enum VideoCompressionAlgorithm
    {
        Unknown = 0,
        H264,
        Protege_w,
    }
}
