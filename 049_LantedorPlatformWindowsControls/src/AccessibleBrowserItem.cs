using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Browser item that will be displayed in EntityBrowserAccessiblePartitions
    /// </summary>
    public abstract class AccessibleBrowserItem : BrowserItem
    {
        /// <summary>
        /// Gets or sets the privileged entity associated with this browser item.
        /// </summary>
        protected IBOPrivilegedEntity PrivilegedEntity { get; set; }

        protected AccessibleBrowserItem(
            IWorkspace workspace,
            EntityBrowserPresenter presenter,
            IBOEntity boEntity,
            IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity)
        {
            PrivilegedEntity = privilegedEntity;
            // The placeholder child makes the item show an expander before its children are
            // loaded.
            Children.Add(Empty);
        }
    }
}
