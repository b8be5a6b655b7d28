using Lantedor.Platform.Resources;
using Lantedor.Platform.Common.Interfaces;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// A collection of utility extension methods to simplify the ownership logic
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Determine whether the strategy wants to manage the specified entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool CanManageEntity(this IEntityOwnershipStrategy baseLogic, IBOEntity entity)
        {
            // A null entity is reported as unmanaged instead of being passed on to the strategy.
            if (entity == null)
                return false;

            return baseLogic.IsManagedEntity(entity.EntityGuid);
        }

        /// <summary>
        /// Post a work item that executes the specified action
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="action"></param>
        public static void QueueWorkItem(this IProxyEntityUpdaterService updater, string tag, VoidDelegate action)
        {
            // The cancellation check runs before the action, so a work item cancelled while still
            // queued never calls the action; once the action starts it is not interrupted.
            updater.QueueWorkItem(tag, cancellation => {
                cancellation.ThrowIfCancellationRequested();
                action();
            });
        }
    }
}
