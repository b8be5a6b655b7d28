// Written from its callers in 054 (the tailing panel's surface, which the tailing page's designer tools edit).
namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public class TailingSurfaceEditor : Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor
    {
    }
}
