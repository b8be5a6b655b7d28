// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public enum VideoMotionDrawingMode
    {
        // Named by 054.
        Draw,
        Erase,
        None,
        Rectangle,
    }
}
