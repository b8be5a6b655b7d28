// Written from its callers in 049 (ConfigurationPage, AddEntityWizardStateMachine's partition items).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tree of the partitions under the system configuration, each partition holding its child
    /// partitions and the entities of the browsed types that are its members.
    /// </summary>
    public class EntityBrowserPartitionView : EntityBrowserView
    {
        /// <summary>
        /// Entities can be moved and copied between partitions.
        /// </summary>
        public override bool SupportsDragDrop => true;

        /// <summary>
        /// The system configuration holds the root partitions; a partition holds its child
        /// partitions, then its members.
        /// </summary>
        public override IEnumerable<Guid> GetChildren(IBOEntity entity)
        {
            var children = new List<Guid>();
            if (entity is IBOSystemConfiguration systemConfiguration)
            {
                children.AddRange(systemConfiguration.RootPartitions);
            }
            else if (entity is IBOPartition partition)
            {
                children.AddRange(partition.ChildPartitions);
                foreach (Guid member in partition.Children)
                {
                    if (!children.Contains(member))
                    {
                        children.Add(member);
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Partitions and entities of the browsed types are shown.
        /// </summary>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            if (entity == null)
            {
                return false;
            }

            if (entity.Type == EntityType.Partition || entity.Type == EntityType.SystemConfiguration)
            {
                return true;
            }

            return EntityTypes.Contains(entity.Type) && (Filter == null || Filter.Matches(entity));
        }

        /// <summary>
        /// A partition item shows an expander until its children are looked up.
        /// </summary>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            BrowserItem item = base.CreateBrowserItem(entity);
            if (item != null && entity.Type == EntityType.Partition && item.Children.Count == 0)
            {
                item.Children.Add(BrowserItem.Empty);
            }

            return item;
        }

        /// <summary>
        /// In this view an entity's parents are the partitions it is a member of.
        /// </summary>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            return new List<Guid>(entity.Partitions);
        }
    }
}
