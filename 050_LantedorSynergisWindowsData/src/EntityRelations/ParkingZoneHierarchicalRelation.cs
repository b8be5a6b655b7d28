using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBOParkingZone"/>.
    /// </summary>
    public class ParkingZoneHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingZoneHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public ParkingZoneHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Cameras are the only child type handled when adding and removing.
            SupportedTypes.Add(EntityType.Camera);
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
            IBOParkingZone parentParkingZone = parent as IBOParkingZone;
            bool result = false;

            // A null child or a parent that is not a parking zone returns false before any
            // partition change.
            if (parentParkingZone == null || child == null)
            {
                return result;
            }

            switch (child.Type)
            {
                case EntityType.Camera:
                    // A child whose Type says Camera but that is not an IBOCamera is skipped, and
                    // the partition step still runs.
                    if (child is IBOCamera)
                    {
                        // No duplicate check is made before adding the camera.
                        parentParkingZone.AddCamera(child.EntityGuid);
                        result = true;
                    }

                    break;
            }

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
            IBOParkingZone parentParkingZone = parent as IBOParkingZone;
            bool result = false;

            if (parentParkingZone == null || child == null)
            {
                return result;
            }

            // Unlike the other relations, newParent is ignored, so the camera is removed even when
            // it is being moved to the same parking zone.
            switch (child.Type)
            {
                case EntityType.Camera:
                    if (child is IBOCamera)
                    {
                        parentParkingZone.RemoveCamera(child.EntityGuid);
                        result = true;
                    }

                    break;
            }

            if (specificPartition != null)
            {
                // Partition removal is skipped when the destination partition matches the current
                // one.
                if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                {
                    result |= specificPartition.RemoveChild(child.EntityGuid);
                }
            }

            return result;
        }

        /// <summary>
        ///  Returns whether the parent supports the remove behavior with specified child.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>True if and only if the parent supports the remove operation with the child.</returns>
        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            // The base result must already be true; this override only adds a restriction on top
            // of it.
            bool result = base.SupportsRemove(parent, child);
            if (result)
            {
                // Handle the ParkingZone/Zone
                if (parent.Type == EntityType.ParkingZone && child.Type == EntityType.Zone)
                {
                    // Zones cannot be removed from a parking zone.
                    result = false;
                }
            }

            return result;
        }

        #endregion
    }
}
