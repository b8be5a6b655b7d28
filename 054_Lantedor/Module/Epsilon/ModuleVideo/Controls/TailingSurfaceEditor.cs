// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public class TailingSurfaceEditor
    {
    }
}
