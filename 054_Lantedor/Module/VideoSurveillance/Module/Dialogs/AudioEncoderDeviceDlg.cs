// Written from its callers in 054 (the peripherals page opens it on a unit's device; its XAML is not in the checkout:
// this plainest form is the device dialog base, which reads and writes nothing of its own).
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Dialogs;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
    public class AudioEncoderDeviceDlg : DeviceWorkspaceWindow
    {
        public AudioEncoderDeviceDlg(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
