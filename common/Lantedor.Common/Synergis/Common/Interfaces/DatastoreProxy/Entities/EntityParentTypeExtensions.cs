using Lantedor.Synergis.Common.Enumerations;

// Written from its caller in 039 (the I/O zone page warns when the zone is not kept by a role of the access-control
// kind): an entity's parent roles are the roles that own it.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class EntityParentTypeExtensions
    {
        /// <summary>True when a role of that kind owns the entity.</summary>
        public static bool IsParentType(this IBOEntity entity, ExternalSystemType type)
        {
            return entity != null && entity.Owners != null && entity.Owners.HasOwnerOfType(type);
        }
    }
}
