// Written from its callers in 054 (the motion zone configuration sets the video motion view's drawing tool): the
// tools they name. Beside IVideoMotion, whose DrawingMode it is.
namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public enum VideoMotionDrawingMode
    {
        Draw,
        Erase,
        None,
        Rectangle,
        Eraser,
        Pen,
    }
}
