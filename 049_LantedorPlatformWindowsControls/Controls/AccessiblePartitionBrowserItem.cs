// Written from its callers in 049 (EntityBrowserAccessiblePartitionsView).
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A partition in the tree of the partitions a privileged entity can reach; its children are
    /// its child partitions.
    /// </summary>
    public class AccessiblePartitionBrowserItem : AccessibleBrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessiblePartitionBrowserItem"/> class.
        /// </summary>
        public AccessiblePartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity, privilegedEntity)
        {
        }

        /// <inheritdoc />
        public override bool IsPartition => true;

        /// <summary>
        /// Looks up the child partitions that can be loaded.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var children = new List<Guid>();
            if (m_boEntity is IBOPartition partition)
            {
                foreach (Guid childId in partition.ChildPartitions)
                {
                    if (Proxy.EntityManager.GetEntity<IBOPartition>(childId) != null)
                    {
                        children.Add(childId);
                    }
                }
            }

            yield return new CallFlowReturn(children);
        }
    }
}
