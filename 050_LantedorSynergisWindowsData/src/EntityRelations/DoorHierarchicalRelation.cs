using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBODoor"/>.
    /// </summary>
    public sealed class DoorHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public DoorHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Only cameras are listed as supported children of a door; other types are left to the
            // base class checks that read SupportedTypes.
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
            if (parent is IBODoor && child is IBOCamera)
            {
                IBODoor parentDoor = (IBODoor)parent;
                // Only the entrance side is used on add, so the camera is attached to the entrance
                // access point and never to the exit one.
                parentDoor.FetchDoorSides(out IBOAccessPoint entranceAccessPoint, out IBOAccessPoint _);
                if (entranceAccessPoint != null)
                {
                    entranceAccessPoint.AddCamera(child.EntityGuid);
                    result = true;
                }

                // The partition is updated even when the door has no entrance side, so the call
                // can still return true through partition membership alone.
                if (specificPartition != null)
                {
                    // The |= keeps a true from the access point step even if the partition add
                    // reports false.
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
            if (parent is IBODoor && child is IBOCamera)
            {
                // When the camera is being moved to the same door, the access point links are left
                // untouched rather than removed and re-added.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    IBODoor parentDoor = (IBODoor)parent;
                    // Both sides are read on remove, because a camera may have been linked to
                    // either the entrance or the exit access point.
                    parentDoor.FetchDoorSides(out IBOAccessPoint entranceAccessPoint, out IBOAccessPoint exitAccessPoint);

                    if (entranceAccessPoint != null)
                    {
                        entranceAccessPoint.RemoveCamera(child.EntityGuid);
                        result = true;
                    }

                    if (exitAccessPoint != null)
                    {
                        exitAccessPoint.RemoveCamera(child.EntityGuid);
                        result = true;
                    }
                }

                if (specificPartition != null)
                {
                    // Removing from the partition is skipped when the move targets the same
                    // partition, so membership is not dropped and then added back.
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
