using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers in 039 (the door, area and I/O zone tabs enable their edits by it; the automatic credential
// entry shows a card's bits by it): whether a user holds a privilege.
namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class PrivilegeHelper
    {
        /// <summary>True for an administrator, else when the Directory's security manager grants the user the privilege.</summary>
        public static bool IsGranted(IDatastoreProxy proxy, IBOUser user, Privilege privilege)
        {
            if (user == null)
                return false;
            if (user.IsAdministrator)
                return true;
            return proxy != null && proxy.SecurityManager != null && proxy.SecurityManager.IsPrivilegeGranted(privilege, user.EntityGuid);
        }
    }
}
