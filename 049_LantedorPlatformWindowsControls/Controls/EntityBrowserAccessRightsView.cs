// Written from its callers in 049 (AccessRightBrowserItem, AccessRightPartitionBrowserItem,
// AccessRightRootPartitionBrowserItem).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Partition tree in which each partition is checked when the privileged entity (a user or a
    /// user group) has access to it, and partly checked when it has access to a partition below.
    /// </summary>
    public class EntityBrowserAccessRightsView : EntityBrowserView
    {
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection { { EntityType.Partition, Array.Empty<byte>() }, { EntityType.SystemConfiguration, Array.Empty<byte>() } };

        /// <summary>
        /// The items refresh one at a time, so their updates of the shared sets do not mix.
        /// </summary>
        private readonly CallflowExecutor m_callflowExecutor = new CallflowExecutor(1, int.MaxValue);

        private readonly Dictionary<Guid, bool> m_partitionsDefinedByUnavailableAncestors = new Dictionary<Guid, bool>();
        private readonly HashSet<Guid> m_partiallyCheckedPartitions = new HashSet<Guid>();
        private readonly object m_lock = new object();

        /// <inheritdoc />
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;

        /// <summary>
        /// Gets the user whose access is shown: the current user.
        /// </summary>
        public IBOPrivilegedEntity PrivilegedEntity => Proxy.EntityManager.CurrentUser;

        /// <summary>
        /// Gets the access, by partition, of the partitions whose access is given through an
        /// ancestor the current user cannot see.
        /// </summary>
        public Dictionary<Guid, bool> PartitionsDefinedByUnavailableAncestors => m_partitionsDefinedByUnavailableAncestors;

        /// <summary>
        /// Gets the partitions without access that have a partition with access below them.
        /// </summary>
        public HashSet<Guid> PartiallyCheckedPartitions => m_partiallyCheckedPartitions;

        /// <inheritdoc />
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            if (entity.Type == EntityType.Partition)
            {
                return new AccessRightPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity, m_callflowExecutor);
            }

            if (entity.Type == EntityType.SystemConfiguration)
            {
                return new AccessRightRootPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity, m_callflowExecutor);
            }

            return null;
        }

        /// <inheritdoc />
        public override bool CanInsertEntity(IBOEntity entity)
        {
            return entity != null && (entity.Type == EntityType.Partition || entity.Type == EntityType.SystemConfiguration);
        }

        /// <inheritdoc />
        public override IEnumerable<Guid> GetChildren(IBOEntity entity)
        {
            if (entity is IBOSystemConfiguration systemConfiguration)
            {
                return new List<Guid>(systemConfiguration.RootPartitions);
            }

            if (entity is IBOPartition partition)
            {
                return new List<Guid>(partition.ChildPartitions);
            }

            return new Guid[0];
        }

        /// <summary>
        /// Records the access of the given partitions when one of their parent partitions cannot
        /// be loaded: their state then cannot be followed from a parent shown in the tree.
        /// </summary>
        public void UpdatePartitionsDefinedByUnavailableAncestors(List<Guid> partitions)
        {
            IBOPrivilegedEntity privilegedEntity = PrivilegedEntity;
            if (partitions == null || privilegedEntity == null)
            {
                return;
            }

            foreach (Guid partitionId in partitions)
            {
                IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(partitionId);
                if (partition == null)
                {
                    continue;
                }

                bool hasUnavailableParent = partition.Parents.Any(parent =>
                    parent != Guids.SystemConfiguration && parent != Guids.RootPartition
                    && Proxy.EntityManager.GetEntity<IBOPartition>(parent) == null);

                lock (m_lock)
                {
                    if (hasUnavailableParent)
                    {
                        m_partitionsDefinedByUnavailableAncestors[partitionId] = partition.GetPartitionInfoForUser(privilegedEntity.EntityGuid).HasAccess;
                    }
                    else
                    {
                        m_partitionsDefinedByUnavailableAncestors.Remove(partitionId);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the items that show a partition and, when asked, the loaded items below them.
        /// </summary>
        /// <param name="partition">The partition.</param>
        /// <param name="refreshPartialCheck">True to rebuild the partial-check state too.</param>
        /// <param name="refreshChildren">True to refresh the loaded children as well.</param>
        public void UpdatePartition(IBOPartition partition, bool refreshPartialCheck, bool refreshChildren)
        {
            if (partition == null || Presenter == null)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (BrowserItem item in FindItems(partition.EntityGuid))
                {
                    RefreshItem(item, refreshPartialCheck, refreshChildren);
                }
            }));
        }

        /// <summary>
        /// Updates the partial-check state of a partition and of the partitions above it:
        /// a partition without access is partly checked when a partition below has access.
        /// </summary>
        /// <param name="partition">The partition whose state changed.</param>
        /// <param name="visited">The partitions already updated in this pass.</param>
        public void UpdateTreeWith(IBOPartition partition, HashSet<Guid> visited)
        {
            IBOPrivilegedEntity privilegedEntity = PrivilegedEntity;
            if (partition == null || privilegedEntity == null || !visited.Add(partition.EntityGuid))
            {
                return;
            }

            bool accessBelow = HasAccessBelow(partition, privilegedEntity.EntityGuid, new HashSet<Guid>());
            bool hasAccess = partition.GetPartitionInfoForUser(privilegedEntity.EntityGuid).HasAccess;

            lock (m_lock)
            {
                if (accessBelow && !hasAccess)
                {
                    m_partiallyCheckedPartitions.Add(partition.EntityGuid);
                }
                else
                {
                    m_partiallyCheckedPartitions.Remove(partition.EntityGuid);
                }
            }

            foreach (Guid parentId in partition.Parents)
            {
                IBOPartition parent = Proxy.EntityManager.GetEntity<IBOPartition>(parentId);
                if (parent != null)
                {
                    UpdateTreeWith(parent, visited);
                }
            }

            IBOPartition rootPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
            if (rootPartition != null && rootPartition.EntityGuid != partition.EntityGuid)
            {
                UpdateTreeWith(rootPartition, visited);
            }
        }

        /// <summary>
        /// After the access to a partition changed: rebuilds the partial-check state above it and
        /// refreshes the items of the partition, of its ancestors and of its loaded descendants.
        /// </summary>
        public void UpdatePartitionCheckState(IBOPartition partition)
        {
            if (partition == null)
            {
                return;
            }

            var updated = new HashSet<Guid>();
            UpdateTreeWith(partition, updated);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (Guid partitionId in updated)
                {
                    foreach (BrowserItem item in FindItems(partitionId))
                    {
                        RefreshItem(item, false, partitionId == partition.EntityGuid);
                    }
                }

                if (updated.Contains(Guids.RootPartition))
                {
                    foreach (BrowserItem item in FindItems(Guids.SystemConfiguration))
                    {
                        RefreshItem(item, false, false);
                    }
                }
            }));
        }

        /// <inheritdoc />
        protected override List<BrowserItem> CreateRootItems()
        {
            lock (m_lock)
            {
                m_partitionsDefinedByUnavailableAncestors.Clear();
                m_partiallyCheckedPartitions.Clear();
            }

            var rootItems = new List<BrowserItem>();
            IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                rootItems.Add(CreateBrowserItem(systemConfiguration));
            }

            return rootItems;
        }

        private bool HasAccessBelow(IBOPartition partition, Guid privilegedEntityId, HashSet<Guid> visited)
        {
            foreach (Guid childId in partition.ChildPartitions)
            {
                if (!visited.Add(childId))
                {
                    continue;
                }

                IBOPartition child = Proxy.EntityManager.GetEntity<IBOPartition>(childId);
                if (child == null)
                {
                    continue;
                }

                if (child.GetPartitionInfoForUser(privilegedEntityId).HasAccess || HasAccessBelow(child, privilegedEntityId, visited))
                {
                    return true;
                }
            }

            return false;
        }

        private List<BrowserItem> FindItems(Guid partitionId)
        {
            List<BrowserItem> items = Presenter.FindItems(partitionId);
            if (partitionId == Guids.RootPartition)
            {
                items.AddRange(Presenter.FindItems(Guids.SystemConfiguration));
            }

            return items;
        }

        private void RefreshItem(BrowserItem item, bool refreshPartialCheck, bool refreshChildren)
        {
            if (item is AccessRightBrowserItem accessRightItem)
            {
                m_callflowExecutor.BeginExecute(accessRightItem.Refresh(refreshPartialCheck));
            }

            if (refreshChildren)
            {
                foreach (BrowserItem child in item.Children)
                {
                    if (child != BrowserItem.Empty)
                    {
                        RefreshItem(child, refreshPartialCheck, true);
                    }
                }
            }
        }
    }
}
