// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOSupportCameras
    {
        /// <summary>The entity's children of that type; with <paramref name="recursive"/>, those of its children too
        /// (054's access point group video lists its access points).</summary>
        System.Collections.Generic.IEnumerable<System.Guid> GetChildren(Lantedor.Synergis.Common.Enumerations.EntityType type, bool recursive);
    }
}
