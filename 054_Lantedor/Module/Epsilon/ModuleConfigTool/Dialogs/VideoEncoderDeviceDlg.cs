// Written from its callers in 054 (the peripherals page): the dialog that edits a video encoder device of a video unit.
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Epsilon.ModuleConfigTool.Dialogs
{
    public partial class VideoEncoderDeviceDlg : Lantedor.Platform.Windows.Controls.Dialogs.DeviceWorkspaceWindow
    {
        public VideoEncoderDeviceDlg(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
