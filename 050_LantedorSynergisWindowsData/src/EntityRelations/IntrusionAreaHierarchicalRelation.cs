using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBOIntrusionArea"/>.
    /// </summary>
    public sealed class IntrusionAreaHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionAreaHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public IntrusionAreaHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Cameras are the only child type handled by this relation; the switch below ignores
            // any other type.
            this.SupportedTypes.Add(EntityType.Camera);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Defines the add behavior for the parent-child entity relation.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="specificPartition">The specific partition entity supporting the hierarchical relation add operation.</param>
        /// <returns>True if and only if the operation succeeded.</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            bool result = false;
            if (parent is IBOIntrusionArea)
            {
                IBOIntrusionArea parentIntrusionArea = (IBOIntrusionArea)parent;
                switch (child.Type)
                {
                    case EntityType.Camera:
                        // The camera list is copied and reassigned as a whole, so the Cameras
                        // setter sees a new list rather than an in-place change.
                        List<Guid> cameras = new List<Guid>(parentIntrusionArea.Cameras);
                        // A camera already present is not added twice, and in that case the result
                        // stays false unless the partition add succeeds.
                        if (!cameras.Contains(child.EntityGuid))
                        {
                            cameras.Add(child.EntityGuid);
                            parentIntrusionArea.Cameras = cameras;
                            result = true;
                        }

                        break;
                }

                // Partition membership is updated for any child type, even when the switch did
                // nothing.
                if (specificPartition != null)
                {
                    result |= specificPartition.AddChild(child.EntityGuid);
                }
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
            bool result = false;
            if (parent is IBOIntrusionArea)
            {
                // Same-parent moves skip the camera list change, leaving the existing link in
                // place.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    IBOIntrusionArea parentIntrusionArea = (IBOIntrusionArea)parent;
                    switch (child.Type)
                    {
                        case EntityType.Camera:
                            List<Guid> cameras = new List<Guid>(parentIntrusionArea.Cameras);
                            // A camera that is not in the list leaves Cameras unassigned, so no
                            // needless update is made.
                            if (cameras.Contains(child.EntityGuid))
                            {
                                cameras.Remove(child.EntityGuid);
                                parentIntrusionArea.Cameras = cameras;

                                result = true;
                            }

                            break;
                    }
                }

                if (specificPartition != null)
                {
                    // Skipped when the new partition equals the current one, so the child keeps
                    // its membership during the move.
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        result |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
