using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// The relations that 049's EntityBrowserDragDropManager registers beside the ones of src/EntityRelations.
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// A parent whose children are its members (IBOEntity.AddChild/RemoveChild): the child joins the parent
    /// (and the destination partition) on add, and leaves it on remove unless it is moved to the same
    /// parent or partition.
    /// </summary>
    public abstract class MemberHierarchicalRelation : EntityRelation
    {
        private readonly EntityType[] m_parentTypes;

        protected MemberHierarchicalRelation(IWorkspace workspace, EntityType[] parentTypes, params EntityType[] childTypes)
            : base(workspace)
        {
            m_parentTypes = parentTypes;
            SupportedTypes.AddRange(childTypes);
        }

        private bool IsParent(IBOEntity parent)
        {
            return parent != null && Array.IndexOf(m_parentTypes, parent.Type) >= 0;
        }

        /// <summary>Links the child to the parent; false when the parent already held it.</summary>
        protected virtual bool Link(IBOEntity parent, IBOEntity child)
        {
            return parent.AddChild(child.EntityGuid);
        }

        protected virtual bool Unlink(IBOEntity parent, IBOEntity child)
        {
            return parent.RemoveChild(child.EntityGuid);
        }

        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (!IsParent(parent) || child == null || !SupportedTypes.Contains(child.Type))
                return false;
            bool result = Link(parent, child);
            if (specificPartition != null)
                result |= specificPartition.AddChild(child.EntityGuid);
            return result;
        }

        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (!IsParent(parent) || child == null)
                return false;
            bool result = false;
            if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                result = Unlink(parent, child);
            if (specificPartition != null && (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
                result |= specificPartition.RemoveChild(child.EntityGuid);
            return result;
        }
    }

    /// <summary>An access point (a door side) takes the cameras that watch it.</summary>
    public sealed class AccessPointHierarchicalRelation : MemberHierarchicalRelation
    {
        public AccessPointHierarchicalRelation(IWorkspace workspace)
            : base(workspace, new[] { EntityType.AccessPoint }, EntityType.Camera)
        {
        }

        protected override bool Link(IBOEntity parent, IBOEntity child)
        {
            var accessPoint = parent as IBOAccessPoint;
            if (accessPoint == null || !(child is IBOCamera))
                return false;
            accessPoint.AddCamera(child.EntityGuid);
            return true;
        }

        protected override bool Unlink(IBOEntity parent, IBOEntity child)
        {
            var accessPoint = parent as IBOAccessPoint;
            if (accessPoint == null || !(child is IBOCamera))
                return false;
            accessPoint.RemoveCamera(child.EntityGuid);
            return true;
        }
    }

    /// <summary>Access point groups (access zones and elevators) take the cameras associated with them.</summary>
    public sealed class AccessPointGroupHierarchicalRelation : MemberHierarchicalRelation
    {
        public AccessPointGroupHierarchicalRelation(IWorkspace workspace)
            : base(workspace, new[] { EntityType.AccessZone, EntityType.Elevator }, EntityType.Camera)
        {
        }
    }

    /// <summary>A device (an input, output or reader of a unit) takes the cameras associated with it.</summary>
    public sealed class DeviceHierarchicalRelation : MemberHierarchicalRelation
    {
        public DeviceHierarchicalRelation(IWorkspace workspace)
            : base(workspace, new[] { EntityType.Device }, EntityType.Camera)
        {
        }
    }

    /// <summary>User groups take users and other user groups, nothing else.</summary>
    public sealed class UserGroupHierarchicalRelation : MemberHierarchicalRelation
    {
        public UserGroupHierarchicalRelation(IWorkspace workspace)
            : base(workspace, new[] { EntityType.UserGroup }, EntityType.User, EntityType.UserGroup)
        {
        }
    }

    /// <summary>
    /// A cardholder takes credentials. A credential belongs to one cardholder at a time, so it may be
    /// moved to another cardholder but never copied.
    /// </summary>
    public sealed class CardholderHierarchicalRelation : MemberHierarchicalRelation
    {
        public CardholderHierarchicalRelation(IWorkspace workspace)
            : base(workspace, new[] { EntityType.Cardholder }, EntityType.Credential)
        {
        }

        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            return false;
        }
    }
}
