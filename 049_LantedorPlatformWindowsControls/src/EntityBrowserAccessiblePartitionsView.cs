/*
 * Builds a partition tree rooted at the system configuration entity, showing the partitions that a
 * chosen privileged entity, or the current user when none is set, can reach. CreateRootItems seeds
 * the tree with one item for the system configuration, and CreateBrowserItem turns partitions and
 * the system configuration into their accessible item types. IsSelectable gates the system
 * configuration node on root partition access, and GetRootItem maps the root partition back to
 * that node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// View to display the partitions that are accessible by the current user.
    /// </summary>
    public class EntityBrowserAccessiblePartitionsView : EntityBrowserPrivilegedView
    {
        #region Fields

        /// <summary>
        /// Only partitions and the system configuration are browsed by default, each registered
        /// with an empty byte array.
        /// </summary>
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection { { EntityType.Partition, Array.Empty<byte>() }, { EntityType.SystemConfiguration, Array.Empty<byte>() } };
        private IBOPrivilegedEntity m_privilegedEntity;

        /// <summary>
        /// Gets the default entity types of the browser.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;

        /// <summary>
        /// Instance of the entity that has access to the partitions.
        /// </summary>
        public IBOPrivilegedEntity PrivilegedEntity
        {
            // Falls back to the current user whenever no entity was assigned, so setting null
            // restores the default.
            get => m_privilegedEntity ?? Proxy.EntityManager.CurrentUser;
            set => m_privilegedEntity = value;
        }

        #endregion

        #region Methods
        /// <inheritdoc />
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity.Type == EntityType.Partition)
            {
                return new AccessiblePartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity);
            }

            if (entity.Type == EntityType.SystemConfiguration)
            {
                return new AccessibleRootPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity);
            }

            // Any other entity type gets no item, so callers must expect null here.
            return null;
        }

        /// <inheritdoc />
        public override bool IsSelectable(BrowserItem item)
        {
            if (!EntityTypes.Contains(item.Type))
            {
                return false;
            }

            // The system configuration node stands for the root partition, so it is selectable
            // only when the root partition is accessible from the privileged entity.
            if (item.Guid == Guids.SystemConfiguration)
            {
                Guid rootPartitionGuid = Guids.RootPartition;
                // When the root partition is not loaded this yields null, and the node is then
                // rejected below.
                IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(rootPartitionGuid);

                // This is similar to CanSelectBrowserItem but browser item is not yet available and IsSelectable comes before.
                if (partition == null || partition.IsAccessibleFrom(PrivilegedEntity.EntityGuid) == false)
                {
                    return false;
                }
            }

            return base.IsSelectable(item);
        }

        #endregion

        /// <inheritdoc/>
        protected override List<BrowserItem> CreateRootItems()
        {
            var rootItems = new List<BrowserItem>();
            rootItems.Add(CreateBrowserItem(Proxy.EntityManager.SystemConfiguration));
            return rootItems;
        }

        /// <inheritdoc/>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            // Hierarchical entity types use HierarchicalParents and all others use Parents, each
            // copied into a new list.
            return !GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type) ? new List<Guid>(entity.Parents) : new List<Guid>(entity.HierarchicalParents);
        }

        /// <inheritdoc/>
        protected override BrowserItem GetRootItem(Guid entityGuid)
        {
            if (entityGuid == Guids.RootPartition)
            {
                // Each call builds a fresh root list through CreateBrowserItem, so the item
                // returned for the root partition is a new instance rather than one already shown
                // in the tree.
                List<BrowserItem> allTrees = CreateRootItems();
                return allTrees == null ? null : allTrees.FirstOrDefault(item => item is AccessibleRootPartitionBrowserItem);
            }

            return base.GetRootItem(entityGuid);
        }
    }
}
