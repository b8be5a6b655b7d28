// Written from its callers in 049 (EntityBrowserAccessiblePartitionsView).
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The root of the accessible partitions tree: the system configuration, which stands for the
    /// root partition; its children are the root partitions.
    /// </summary>
    public class AccessibleRootPartitionBrowserItem : AccessibleBrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessibleRootPartitionBrowserItem"/> class.
        /// </summary>
        public AccessibleRootPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity, privilegedEntity)
        {
        }

        /// <inheritdoc />
        public override bool IsPartition => true;

        /// <summary>
        /// Shows the partition icon, as the item stands for the root partition.
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(Extension.GetSmallImage(EntityType.Partition));
        }

        /// <summary>
        /// Looks up the root partitions that can be loaded.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var children = new List<Guid>();
            if (m_boEntity is IBOSystemConfiguration systemConfiguration)
            {
                foreach (Guid childId in systemConfiguration.RootPartitions)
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
