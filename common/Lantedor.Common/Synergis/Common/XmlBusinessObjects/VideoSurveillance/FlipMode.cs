// Written from its callers in 054.

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    public enum FlipMode
    {
        AutoReverse,
        Manual,
        Never,
        NoFlip,
        None,
        North,
        South,
    }
}
