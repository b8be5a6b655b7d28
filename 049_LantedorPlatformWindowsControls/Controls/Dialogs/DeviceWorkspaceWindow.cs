// Written from its callers in 054 (the peripherals tab opens one of these per device: VideoOutputDeviceDlg).
namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    /// <summary>The window that edits one device of a unit.</summary>
    public class DeviceWorkspaceWindow : WorkspaceWindow
    {
    }
}
