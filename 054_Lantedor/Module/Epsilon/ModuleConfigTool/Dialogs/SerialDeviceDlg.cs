// Written from its callers in 054 (the peripherals page): the dialog that edits a serial device of a video unit.
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Epsilon.ModuleConfigTool.Dialogs
{
    public partial class SerialDeviceDlg : Lantedor.Platform.Windows.Controls.Dialogs.DeviceWorkspaceWindow
    {
        public SerialDeviceDlg(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
