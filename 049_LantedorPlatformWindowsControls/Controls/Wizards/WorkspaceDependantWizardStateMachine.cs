using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    /// <summary>A wizard that works on a workspace and creates its entities through the workspace's proxy.</summary>
    public abstract class WorkspaceDependantWizardStateMachine : WizardStateMachine, IDisposable
    {
        protected WorkspaceDependantWizardStateMachine(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = workspace;
        }

        public IWorkspace Workspace { get; private set; }

        /// <summary>The workspace's proxy, null once the workspace has none.</summary>
        public IDatastoreProxy Proxy
        {
            get { return Workspace.Proxy; }
        }

        /// <summary>True when the wizard's dialog lists its steps.</summary>
        public virtual bool SupportsSteps => false;

        /// <summary>Called before the wizard is cancelled; false keeps it open.</summary>
        protected virtual bool BeforeCancel() => true;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool fDisposing)
        {
        }

        /// <summary>Asks the wizard whether it may be cancelled (its dialog closing unfinished); false keeps it open.</summary>
        public bool Cancel()
        {
            return BeforeCancel();
        }
    }
}
