// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOSupportCameras
    {
        /// <summary>The entity's children of the type (054's video of a door's access points); with recursive, their
        /// children's too.</summary>
        System.Collections.Generic.IEnumerable<System.Guid> GetChildren(Lantedor.Synergis.Common.Enumerations.EntityType type, bool recursive);
    }
}
