// Written from its callers in 049 (AccessRightBrowserItem, EntityBrowserLoggedOnUsersView).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>
    /// A group of users; privileges and partition access given to it go to its members.
    /// </summary>
    public interface IBOUserGroup : IBOPrivilegedEntity
    {
    }
}
