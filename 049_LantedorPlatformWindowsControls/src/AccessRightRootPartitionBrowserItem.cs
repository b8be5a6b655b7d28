using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using LantedorDataSet = Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Specialization of the AccessRightPartitionBrowserItem that represents the root partition.
    /// </summary>
    public class AccessRightRootPartitionBrowserItem : AccessRightPartitionBrowserItem
    {
        /// <summary>
        /// Gets a value indicating whether the current user can modify the properties of this partition.
        /// </summary>
        public override bool CanUserModifyPartition
        {
            // The root partition can also be modified only when it can be loaded.
            get => Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition) != null && base.CanUserModifyPartition;
        }

        /// <summary>
        /// Gets the Partition bo entity associated to this node.
        /// </summary>
        public override IBOPartition Partition
        {
            get
            {
                if (m_partition == null && Proxy != null)
                {
                    // The root item's entity is the system configuration, not a partition, so the
                    // root partition is looked up by its guid instead of being cast.
                    m_partition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
                }

                return m_partition;
            }
        }

        /// <summary>
        /// Gets the Entity type.
        /// </summary>
        public override EntityType Type => EntityType.Partition;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        /// <param name="presenter">EntityBrowserPresenter.</param>
        /// <param name="boEntity">BOEntity.</param>
        /// <param name="privilegedEntity">Provides information about user's access to a particular partition or area.</param>
        /// <param name="callflowExecutor"></param>
        public AccessRightRootPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity, CallflowExecutor callflowExecutor)
            : base(workspace, presenter, boEntity, privilegedEntity, callflowExecutor)
        {
        }

        #region Methods

        /// <summary>
        /// Initiates a asynchronous expand operation.
        /// </summary>
        /// <returns>Result of the asynchronous operation.</returns>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            HashSet<Guid> directKids = new HashSet<Guid>();
            // The root item's children are the system configuration's root partitions, not the
            // child partitions of a partition.
            var systemConfig = m_boEntity as IBOSystemConfiguration;
            List<Guid> childrenOfUnavailableAncestors;

            if (systemConfig != null)
            {
                LantedorDataSet.EntityQuery.EntityGuidQuery query = new LantedorDataSet.EntityQuery.EntityGuidQuery();
                childrenOfUnavailableAncestors = systemConfig.RootPartitions;

                foreach (Guid childGuid in childrenOfUnavailableAncestors)
                {
                    if (Proxy.EntityManager.GetEntity<IBOPartition>(childGuid) != null)
                    {
                        directKids.Add(childGuid);
                        query.AddQuery(childGuid, EntityType.Partition, ValidFlags.EE_RB_DescRib); // Get the flags that are required by the ARUpdate to check admin status.
                    }
                }

                Proxy.EntityManager.ExecuteEntityQuery(query);

                EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;
                view?.UpdatePartitionsDefinedByUnavailableAncestors(childrenOfUnavailableAncestors);
            }

            yield return new CallFlowReturn(directKids);
        }

        /// <summary>
        /// Updates the icon with the type.
        /// </summary>
        public override void UpdateIcon()
        {
            // The icon is always the partition icon, even though the underlying entity is the
            // system configuration.
            Icon = ImageProvider.GetImageSource(Extension.GetSmallImage(EntityType.Partition));
        }

        #endregion
    }
}
