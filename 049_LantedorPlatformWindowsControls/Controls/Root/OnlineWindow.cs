// Written from its callers in 054 (the lens calibration dialog, whose XAML roots at it): a workspace dialog
// working on a unit that is online.
namespace Lantedor.Platform.Windows.Controls
{
    public class OnlineWindow : WorkspaceWindow
    {
    }
}
