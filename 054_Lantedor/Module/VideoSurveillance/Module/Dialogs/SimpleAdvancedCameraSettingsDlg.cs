// Written from its caller in 054 (the camera's "advanced settings" contextual action; the dialog's XAML is not in the
// checkout): this plainest form shows the camera it is opened on and edits nothing.
using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
    public class SimpleAdvancedCameraSettingsDlg : WorkspaceWindow
    {
        public Guid Camera { get; private set; }

        public void Initialize(IWorkspace workspace, Guid camera)
        {
            Initialize(workspace);
            Camera = camera;
            Title = Proxy.EntityManager.GetEntity<IBOCamera>(camera)?.Name;
            Content = new TextBlock { Text = Title };
        }
    }
}
