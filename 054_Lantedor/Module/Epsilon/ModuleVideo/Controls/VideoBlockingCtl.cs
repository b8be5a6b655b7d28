// Written from its callers in 054 (the blocking dialog and action, whose XAML hold it: the level and time of a video block).
namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public partial class VideoBlockingCtl : System.Windows.Controls.UserControl
    {
    }
}
