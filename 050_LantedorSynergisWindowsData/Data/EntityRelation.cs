using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// The parent/child rule of one kind of parent entity in the entity trees: which child types it takes
    /// (SupportedTypes), whether a child may be added, removed or copied under it, and how the link is
    /// made. Relations are kept by parent type (see GetManager).
    /// </summary>
    public abstract class EntityRelation
    {
        protected EntityRelation(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = workspace;
            SupportedTypes = new List<EntityType>();
        }

        /// <summary>The child types this parent takes.</summary>
        public List<EntityType> SupportedTypes { get; private set; }

        protected IWorkspace Workspace { get; private set; }

        protected IDatastoreProxy Proxy { get { return Workspace.Proxy; } }

        /// <summary>The relation of a parent type, or null when that type takes no children.</summary>
        public static EntityRelation GetManager(EntityType parentType, IWorkspace workspace)
        {
            switch (parentType)
            {
                case EntityType.SystemConfiguration: return new SystemConfigurationHierarchicalRelation(workspace);
                case EntityType.Area: return new AreaHierarchicalRelation(workspace);
                case EntityType.Door: return new DoorHierarchicalRelation(workspace);
                case EntityType.IntrusionZone: return new IntrusionAreaHierarchicalRelation(workspace);
                case EntityType.LprUnit: return new LprUnitHierarchicalRelation(workspace);
                case EntityType.Partition: return new PartitionHierarchicalRelation(workspace);
                case EntityType.Network: return new NetworkHierarchicalRelation(workspace);
                case EntityType.CardholderGroup: return new CardholderGroupHierarchicalRelation(workspace);
                case EntityType.ParkingZone: return new ParkingZoneHierarchicalRelation(workspace);
                case EntityType.CustomEntity: return new CustomEntityHierarchicalRelation(workspace);
                case EntityType.AccessPoint: return new AccessPointHierarchicalRelation(workspace);
                case EntityType.AccessZone:
                case EntityType.Elevator: return new AccessPointGroupHierarchicalRelation(workspace);
                case EntityType.Device: return new DeviceHierarchicalRelation(workspace);
                case EntityType.UserGroup: return new UserGroupHierarchicalRelation(workspace);
                case EntityType.Cardholder: return new CardholderHierarchicalRelation(workspace);
                default: return null;
            }
        }

        public abstract bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition);

        public abstract bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition);

        /// <summary>Links the child under the parent, in no specific partition.</summary>
        public bool AddChild(IBOEntity parent, IBOEntity child)
        {
            return AddChild(parent, child, null);
        }

        /// <summary>Unlinks the child from the parent, with no new parent and no specific partition.</summary>
        public bool RemoveChild(IBOEntity parent, IBOEntity child)
        {
            return RemoveChild(parent, child, null, null, null);
        }

        /// <summary>
        /// A child may go under the parent when both exist, the parent is neither shared nor kept by a
        /// synchronizer, the child's type is one the parent takes, the child is not the parent itself nor
        /// one of its ancestors, and the user may modify both.
        /// </summary>
        public virtual bool SupportsAdd(IBOEntity parent, IBOEntity child)
        {
            if (parent == null || child == null)
                return false;
            if (parent.Shared || parent.Synchronised)
                return false;
            if (!SupportedTypes.Contains(child.Type))
                return false;
            if (parent.EntityGuid == child.EntityGuid)
                return false;

            var ancestors = new List<Guid>();
            parent.GetAllHierarchicalParents(ref ancestors);
            if (ancestors.Contains(child.EntityGuid))
                return false;

            return HasAccess(parent, child);
        }

        /// <summary>A child may leave the parent when its type is one the parent takes, the parent is not
        /// kept by a synchronizer and the user may modify both.</summary>
        public virtual bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            if (parent == null || child == null)
                return false;
            if (parent.Synchronised)
                return false;
            if (!SupportedTypes.Contains(child.Type))
                return false;
            return HasAccess(parent, child);
        }

        /// <summary>A copy is an add that leaves the child where it was: the add rules apply.</summary>
        public virtual bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            return SupportsAdd(parent, child);
        }

        /// <summary>True when the logged-on user may modify the parent and the child.</summary>
        protected virtual bool HasAccess(IBOEntity parent, IBOEntity child)
        {
            ISecurityManager security = Proxy.SecurityManager;
            return security.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Modify, parent.EntityGuid)
                && security.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Modify, child.EntityGuid);
        }

        /// <summary>Adds to the query what a move of the child needs loaded first; nothing by default.</summary>
        public virtual void FillPrefetchQuery(EntityGuidQuery query, IBOEntity child, IBOEntity parent, int queryId)
        {
        }

        /// <summary>The hierarchical descendants of the areas and roles, which follow them into a partition.</summary>
        protected static List<Guid> ExpandChildrenForAdding(IDatastoreProxy proxy, IEnumerable<Guid> areas, IEnumerable<Guid> roles)
        {
            return Expand(proxy, areas.Concat(roles)).ToList();
        }

        /// <summary>The hierarchical descendants of the areas and roles, which leave a partition with them.</summary>
        protected static HashSet<Guid> ExpandChildrenForRemoving(IDatastoreProxy proxy, IEnumerable<Guid> areas, IEnumerable<Guid> roles)
        {
            return new HashSet<Guid>(Expand(proxy, areas.Concat(roles)));
        }

        /// <summary>Adds each entity to each partition and writes the change.</summary>
        protected static void AddChildrenExpanded(IDatastoreProxy proxy, IEnumerable<Guid> entities, IEnumerable<IBOPartition> partitions)
        {
            proxy.EntityManager.QueueAndWaitUpdateWorkItem(() =>
            {
                foreach (var partition in partitions)
                    foreach (var entity in entities)
                        partition.AddChild(entity);
                proxy.EntityManager.SafeUpdateDS();
            });
        }

        /// <summary>Removes each entity from each partition and writes the change.</summary>
        protected static void RemoveChildrenExpanded(IDatastoreProxy proxy, IEnumerable<Guid> entities, IEnumerable<IBOPartition> partitions)
        {
            proxy.EntityManager.QueueAndWaitUpdateWorkItem(() =>
            {
                foreach (var partition in partitions)
                    foreach (var entity in entities)
                        partition.RemoveChild(entity);
                proxy.EntityManager.SafeUpdateDS();
            });
        }

        private static IEnumerable<Guid> Expand(IDatastoreProxy proxy, IEnumerable<Guid> roots)
        {
            var seen = new HashSet<Guid>();
            var pending = new Stack<Guid>(roots);
            while (pending.Count > 0)
            {
                var entity = proxy.EntityManager.GetEntity<IBOEntity>(pending.Pop());
                if (entity == null || entity.HierarchicalChildren == null)
                    continue;
                foreach (var child in entity.HierarchicalChildren)
                    if (seen.Add(child))
                        pending.Push(child);
            }
            return seen;
        }
    }

    /// <summary>
    /// Areas: the area tree. An area takes sub-areas and the entities placed in areas (cameras, doors,
    /// elevators, zones, ...); people (cardholders, users) and their groups are not placed in areas.
    /// </summary>
    public sealed class AreaHierarchicalRelation : EntityRelation
    {
        public AreaHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.AddRange(new[]
            {
                EntityType.Area, EntityType.Camera, EntityType.Door, EntityType.Elevator, EntityType.AccessZone,
                EntityType.IntrusionZone, EntityType.Zone, EntityType.ParkingZone, EntityType.CustomEntity,
                EntityType.Macro, EntityType.Plan, EntityType.Video, EntityType.Web, EntityType.Image,
                EntityType.Hotlist, EntityType.IntrusionPanel, EntityType.LprUnit,
            });
        }

        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (!(parent is IBOArea) || child == null || !SupportedTypes.Contains(child.Type))
                return false;
            bool result = false;
            if (!parent.HierarchicalChildren.Contains(child.EntityGuid))
            {
                parent.AddHierarchicalChildren(child.EntityGuid);
                result = true;
            }
            if (specificPartition != null)
                result |= specificPartition.AddChild(child.EntityGuid);
            return result;
        }

        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (!(parent is IBOArea) || child == null)
                return false;
            bool result = false;
            if ((newParent == null || parent.EntityGuid != newParent.EntityGuid) && parent.HierarchicalChildren.Contains(child.EntityGuid))
            {
                parent.RemoveHierarchicalChildren(child.EntityGuid);
                result = true;
            }
            if (specificPartition != null && (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
                result |= specificPartition.RemoveChild(child.EntityGuid);
            return result;
        }

        /// <summary>Places the child in the area, in no specific partition, with no workspace at hand (039's area door list);
        /// false when the parent is no area or already holds it.</summary>
        public static new bool AddChild(IBOEntity parent, IBOEntity child)
        {
            if (!(parent is IBOArea) || child == null || parent.HierarchicalChildren.Contains(child.EntityGuid))
                return false;
            parent.AddHierarchicalChildren(child.EntityGuid);
            return true;
        }

        /// <summary>Takes the child out of the area (039's area door list); false when the parent is no area or does not hold it.</summary>
        public static new bool RemoveChild(IBOEntity parent, IBOEntity child)
        {
            if (!(parent is IBOArea) || child == null || !parent.HierarchicalChildren.Contains(child.EntityGuid))
                return false;
            parent.RemoveHierarchicalChildren(child.EntityGuid);
            return true;
        }
    }

    /// <summary>Cardholder groups take cardholders and other cardholder groups, nothing else.</summary>
    public sealed class CardholderGroupHierarchicalRelation : EntityRelation
    {
        public CardholderGroupHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(EntityType.Cardholder);
            SupportedTypes.Add(EntityType.CardholderGroup);
        }

        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (parent == null || parent.Type != EntityType.CardholderGroup || child == null || !SupportedTypes.Contains(child.Type))
                return false;
            bool result = parent.AddChild(child.EntityGuid);
            if (specificPartition != null)
                result |= specificPartition.AddChild(child.EntityGuid);
            return result;
        }

        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (parent == null || parent.Type != EntityType.CardholderGroup || child == null)
                return false;
            bool result = false;
            if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                result = parent.RemoveChild(child.EntityGuid);
            if (specificPartition != null && (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
                result |= specificPartition.RemoveChild(child.EntityGuid);
            return result;
        }
    }
}
