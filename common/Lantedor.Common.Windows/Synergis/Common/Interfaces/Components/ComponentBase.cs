// The client module framework: the base of the components that modules hold (tile viewers, badge printers, ...).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Components
{
    /// <summary>A workspace component; the module that finds it registers it and hands it the workspace.</summary>
    public abstract class ComponentBase : Lantedor.Workspace.Components.IComponent, IDisposable
    {
        public abstract string Name { get; }

        public abstract Guid Type { get; }

        public abstract Guid UniqueId { get; }

        /// <summary>True when the component can be used on this workstation (a reader or printer whose device is there).</summary>
        public virtual bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>Gets the workspace the component works in; null until it is registered.</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>Gets the workspace's Directory connection; null until the component is registered.</summary>
        protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return Workspace?.Proxy; }
        }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
