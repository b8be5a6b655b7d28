using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Collections.Generic;
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBOLprUnit"/>.
    /// </summary>
    public class LprUnitHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LprUnitHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public LprUnitHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Cameras are the only child type, and SupportsAdd further requires the unit to have
            // exactly one device.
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
            bool result = false;
            if (parent is IBOLprUnit && child is IBOCamera)
            {
                IBOLprUnit parentLprUnit = (IBOLprUnit)parent;
                // Cameras are not stored on the LPR unit itself; they are attached as children of
                // its single device.
                List<System.Guid> devices = parentLprUnit.Devices;

                // With zero or several devices there is no single device to attach to, so only the
                // partition step can make the result true.
                if (devices != null && devices.Count == 1)
                {
                    // The device is looked up through the entity manager and may be null if it
                    // cannot be resolved, in which case nothing is attached.
                    IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(devices[0]);
                    if (device != null)
                    {
                        device.AddChild(child.EntityGuid);
                        result = true;
                    }
                }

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
            if (parent is IBOLprUnit && child is IBOCamera)
            {
                // A move back to the same LPR unit leaves the device link alone.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    IBOLprUnit parentLprUnit = (IBOLprUnit)parent;
                    List<System.Guid> devices = parentLprUnit.Devices;
                    // This mirrors the add rule: the camera is removed from the device only when
                    // exactly one device exists.
                    if (devices != null && devices.Count == 1)
                    {
                        IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(devices[0]);
                        if (device != null)
                        {
                            device.RemoveChild(child.EntityGuid);
                            result = true;
                        }
                    }
                }

                if (specificPartition != null)
                {
                    // Partition removal is skipped when the destination partition is the same one.
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        result |= specificPartition.RemoveChild(child.EntityGuid);
                    }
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
            // The base checks are applied first; this method can only turn a true result into
            // false.
            bool result = base.SupportsAdd(parent, child);

            // Supports add only if this LPR unit has exactly one device
            if (parent is IBOLprUnit && child is IBOCamera)
            {
                IBOLprUnit parentLprUnit = (IBOLprUnit)parent;
                List<System.Guid> devices = parentLprUnit.Devices;
                // A null device list counts the same as zero devices, so add is refused for both.
                if (devices == null || devices.Count != 1)
                {
                    result = false;
                }
            }

            return result;
        }

        #endregion
    }
}
