// Written from its subclass (047's AuditFormatterMapLayers): an audit formatter that reads the
// workspace's services.
using Lantedor.Platform.Audit;

namespace Lantedor.Platform.Windows.Data.Audit
{
    public abstract class WorkspaceAuditFormatter : AuditFormatter
    {
        public Lantedor.Workspace.IWorkspace Workspace { get; set; }
    }
}
