using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation for the hierarchical child relations of a <see cref="IBONetwork"/>.
    /// </summary>
    public class NetworkHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">The workspace from which the relation is performed.</param>
        public NetworkHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Both sub-networks and servers can be children of a network.
            this.SupportedTypes.Add(EntityType.Network);
            this.SupportedTypes.Add(EntityType.Server);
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
            if (parent is IBONetwork)
            {
                IBONetwork parentNetwork = (IBONetwork)parent;

                if (child is IBONetwork)
                {
                    // A sub-network already listed among the hierarchical children is not added
                    // again.
                    if (!parentNetwork.HierarchicalChildren.Contains(child.EntityGuid))
                    {
                        parentNetwork.AddSubNetwork(child.EntityGuid);
                        result = true;
                    }
                }
                else if (child is IBOServer)
                {
                    // Servers are checked against the Servers list rather than
                    // HierarchicalChildren, because they are stored separately.
                    if (!parentNetwork.Servers.Contains(child.EntityGuid))
                    {
                        parentNetwork.AddServer(child.EntityGuid);
                        result = true;
                    }
                }

                // Partition membership is updated even when the child is neither a network nor a
                // server.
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
            if (parent is IBONetwork)
            {
                // Same-parent moves keep the existing link instead of removing it.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    IBONetwork parentNetwork = (IBONetwork)parent;
                    if (child is IBONetwork)
                    {
                        // Removal only happens when the link exists, so removing an unknown child
                        // does nothing and leaves the result false.
                        if (parentNetwork.HierarchicalChildren.Contains(child.EntityGuid))
                        {
                            parentNetwork.RemoveSubNetwork(child.EntityGuid);
                            result = true;
                        }
                    }
                    else if (child is IBOServer)
                    {
                        if (parentNetwork.Servers.Contains(child.EntityGuid))
                        {
                            parentNetwork.RemoveServer(child.EntityGuid);
                            result = true;
                        }
                    }
                }

                if (specificPartition != null)
                {
                    // Partition removal is skipped when the move stays in the same partition.
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        result |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns whether the parent supports the copy behavior with specified child.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="specificParentPartition">Corresponds to the partition in which we are pasting.</param>
        /// <returns>True if and only if the parent supports the copy operation with the child.</returns>
        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, System.Guid specificParentPartition)
        {
            // In this case, servers can't be copy / pasted, only moved.
            return false;
        }

        /// <summary>
        /// Returns whether the parent supports the add behavior with specified child.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>True if and only if the parent supports the add operation with the child.</returns>
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child)
        {
            // The base check is not called here, so any child type is accepted for add; only View
            // access on the parent is required.
            bool result = false;
            // A null parent is refused before its GUID is read.
            if (parent != null && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, parent.EntityGuid))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns whether the parent supports the remove behavior with specified child.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>True if and only if the parent supports the remove operation with the child.</returns>
        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            bool result = false;
            // Like add, this needs only View access on the parent and never consults the child.
            if (parent != null && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, parent.EntityGuid))
            {
                // Remove is further limited to parents whose type is Network.
                if (parent.Type == EntityType.Network)
                {
                    result = true;
                }
            }

            return result;
        }

        #endregion
    }
}
