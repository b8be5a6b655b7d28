// Written from its callers in 039 (a unit's and a door's configuration header) and 054 (the simple cameras page):
// the diagnosis of one entity, shown in a dialog.
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    public class EntityDiagnostic
    {
        public IWorkspace Workspace { get; private set; }
        public IBOEntity Entity { get; private set; }

        /// <summary>The dispatcher of the window that asks (the dialog is shown on its thread).</summary>
        public Dispatcher Dispatcher { get; private set; }

        public void Initialize(IWorkspace workspace, IBOEntity entity, Dispatcher dispatcher)
        {
            Workspace = workspace;
            Entity = entity;
            Dispatcher = dispatcher;
        }

        /// <summary>The dialog that shows the entity's diagnosis: its name, type and running state.</summary>
        public EntityDiagnosticDialog CreateDiagnosticDialogView()
        {
            return new EntityDiagnosticDialog(Entity);
        }
    }
}
