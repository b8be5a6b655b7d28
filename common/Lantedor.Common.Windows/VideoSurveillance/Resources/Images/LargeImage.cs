// Written from its callers in 054 (the hardware information dialog, the video player command): the video module's large images, by name.
namespace Lantedor.VideoSurveillance.Resources.Images
{
    public enum LargeImage
    {
        None,
        CpuAccelerator,
        GpuAccelerator,
        VideoPlayerExe,
    }
}
