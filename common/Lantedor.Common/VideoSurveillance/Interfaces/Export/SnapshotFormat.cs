// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Interfaces.Export
{
    public enum SnapshotFormat
    {
        Bmp,
        Gif,
        Jpeg,
        Jpg,
        Png,
    }
}
