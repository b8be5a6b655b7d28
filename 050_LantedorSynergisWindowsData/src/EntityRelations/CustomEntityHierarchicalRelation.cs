using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBOCustomEntity"/>.
    /// </summary>
    public class CustomEntityHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEntityHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public CustomEntityHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Cameras and custom entities are listed, but AddChild and SupportsAdd also require
            // the child type to appear in the parent's type descriptor.
            SupportedTypes.Add(EntityType.Camera);
            SupportedTypes.Add(EntityType.CustomEntity);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Defines the add behavior for the parent-child entity relation.
        /// </summary>
        /// <param name="parent">The parent entity. Must be a custom entity</param>
        /// <param name="child">The child entity.</param>
        /// <param name="specificPartition">The specific partition entity supporting the hierarchical relation add operation.</param>
        /// <returns>True if and only if the operation succeeded.</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            var parentCustomEntity = parent as IBOCustomEntity;
            var result = false;

            // A non-custom-entity parent or a null child returns false without touching the
            // partition.
            if (parentCustomEntity == null || child == null)
            {
                return result;
            }

            // Without a type descriptor the allowed child types are unknown, so the add is
            // refused.
            if (parentCustomEntity.TypeDescriptor == null)
                return false;

            // Custom entity children are checked by their custom type against
            // ChildCustomEntityTypesSupported; all other children are checked by entity type
            // against ChildEntityTypesSupported.
            if (child.Type == EntityType.CustomEntity)
            {
                if (!parentCustomEntity.TypeDescriptor
                        .ChildCustomEntityTypesSupported.Contains(((IBOCustomEntity)child).CustomEntityType))
                    return false;
            }
            else if (!parentCustomEntity.TypeDescriptor.ChildEntityTypesSupported.Contains(child.Type))
            {
                return false;
            }

            // No duplicate check is made here before adding the hierarchical child.
            parentCustomEntity.AddHierarchicalChildren(child.EntityGuid);
            result = true;

            // The partition is reached only after the type checks pass, unlike the other
            // relations, so a rejected child never joins the partition.
            if (specificPartition != null)
            {
                result |= specificPartition.AddChild(child.EntityGuid);
            }

            return result;
        }

        /// <summary>
        /// Defines the remove behavior for the parent-child entity relation.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="newParent">It's the new parent entity when we're moving a child to another parent. 
        /// If not null it indicates that a new parent will be added to replace the actual parent entity and determines whether it's worth to 
        /// remove the parent on the server side or to simply update it.</param>
        /// <param name="specificPartition">The specific partition from which will be the hierarchical relation remove operation.</param>
        /// <param name="newSpecificPartition">It's the new partition to which we want to move the object.
        /// If not null it indicates that a new partition will be added to replace the specifiedPartition and determines whether it's worth to
        /// remove the partition hierarchical child on the server side or to simply update it.</param>
        /// <returns>True if and only if the operation succeeded.</returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            var parentCustomEntity = parent as IBOCustomEntity;
            var result = false;

            if (parentCustomEntity == null || child == null)
            {
                return result;
            }

            // Remove does not consult the type descriptor; it accepts any camera or custom entity
            // child, even one whose type is no longer allowed.
            switch (child.Type)
            {
                case EntityType.Camera:

                    if (child is IBOCamera)
                    {
                        parentCustomEntity.RemoveHierarchicalChildren(child.EntityGuid);
                        result = true;
                    }

                    break;

                case EntityType.CustomEntity:

                    if (child is IBOCustomEntity)
                    {
                        parentCustomEntity.RemoveHierarchicalChildren(child.EntityGuid);
                        result = true;
                    }
                    
                    break;

                default:

                    break;
            }

            if (specificPartition != null)
            {
                // Partition removal is skipped when the move stays in the same partition;
                // newParent is not looked at in this relation.
                if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                {
                    result |= specificPartition.RemoveChild(child.EntityGuid);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns whether the parent supports the add behavior with specified child.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>True if and only if the parent supports the add operation with the child.</returns>
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child)
        {
            // The base checks must pass first; the descriptor can only narrow them further.
            if (!base.SupportsAdd(parent, child))
            {
                return false;
            }

            var parentCustomEntity = parent as IBOCustomEntity;

            if (parentCustomEntity == null || parentCustomEntity.TypeDescriptor == null)
                return false;

            // A custom entity child passes if its custom type is allowed, and otherwise it can
            // still pass through the plain entity type check below.
            if (child is IBOCustomEntity && parentCustomEntity.TypeDescriptor
                    .ChildCustomEntityTypesSupported.Contains(((IBOCustomEntity)child).CustomEntityType))
                return true;


            if (parentCustomEntity.TypeDescriptor.ChildEntityTypesSupported.Contains(child.Type))
                return true;

            return false;
        }

        #endregion
    }
}
