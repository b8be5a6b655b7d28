// Written from its callers in 054 (the video file content's zoom commands): the direction argument of a PTZ zoom
// command, 0 to zoom in and 1 to zoom out, as the PTZ content controller sends it.
namespace Lantedor.VideoSurveillance.Common
{
    public enum ZoomTarget
    {
        In = 0,
        Out = 1,
    }
}
