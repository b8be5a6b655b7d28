using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel;
using Lantedor.Synergis.Common.Enumerations;
using static Lantedor.Synergis.Common.Guids;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using LantedorDataSet = Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Specialization of the AccessRightBrowserItem that represents a partition.
    /// </summary>
    public class AccessRightPartitionBrowserItem : AccessRightBrowserItem
    {
        /// <summary>
        /// Gets a value indicating whether the current user can modify the properties of this partition.
        /// </summary>
        public override bool CanUserModifyPartition
        {
            // Partition admin rights for the current user include the inherited ones. This reads
            // Partition without a null check.
            get => Proxy.EntityManager.CurrentUser.IsAdministrator || Partition.IsPartitionAdministrator(Proxy.CurrentUserGuid, true, true);
        }

        /// <summary>
        /// Gets a value indicating if the BrowserItem is a partition.
        /// </summary>
        public override bool IsPartition => true;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        /// <param name="presenter">EntityBrowserPresenter.</param>
        /// <param name="boEntity">BOEntity.</param>
        /// <param name="privilegedEntity">Provides information about user's access to a particular partition or area.</param>
        /// <param name="callflowExecutor"></param>
        public AccessRightPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity, CallflowExecutor callflowExecutor)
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
            // Child discovery and the entity query run on the expand worker thread, not on the UI
            // thread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            HashSet<Guid> directKids = new HashSet<Guid>();
            var partition = m_boEntity as IBOPartition;
            List<Guid> childrenOfUnavailableAncestors;

            if (partition != null)
            {
                LantedorDataSet.EntityQuery.EntityGuidQuery query = new LantedorDataSet.EntityQuery.EntityGuidQuery();
                childrenOfUnavailableAncestors = partition.ChildPartitions;

                foreach (var childGuid in childrenOfUnavailableAncestors)
                {
                    // Children that cannot be loaded as partitions are left out of the tree. They
                    // are still passed on to the view below.
                    if (Proxy.EntityManager.GetEntity<IBOPartition>(childGuid) != null)
                    {
                        directKids.Add(childGuid);
                        query.AddQuery(childGuid, EntityType.Partition, ValidFlags.EE_RB_DescRib); // Get the flags that are required by the ARUpdate to check admin status.
                    }
                }

                // All children that were found are fetched in one batched query, carrying the
                // flags needed to check admin status.
                Proxy.EntityManager.ExecuteEntityQuery(query);

                EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;
                // The view receives the full child list, including children that could not be
                // loaded.
                view?.UpdatePartitionsDefinedByUnavailableAncestors(childrenOfUnavailableAncestors);
            }

            yield return new CallFlowReturn(directKids);
        }

        #endregion
    }
}
