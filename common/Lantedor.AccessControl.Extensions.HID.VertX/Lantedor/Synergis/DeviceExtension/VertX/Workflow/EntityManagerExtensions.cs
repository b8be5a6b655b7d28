/*
 * Lets VertX workflows pass VoidDelegate handlers to the entity manager's update queue. Each
 * method wraps the handler in a lambda that the manager's own queue method accepts.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.DeviceExtension.VertX.Workflow
{
    /// <summary>The Directory's update queue, given the handlers the VertX workflows write.</summary>
    public static class EntityManagerExtensions
    {
        public static void QueueAndWaitUpdateWorkItem(this IEntityManager entityManager, VoidDelegate workItem)
        {
            // The handler runs only when the queued lambda runs, not when it is queued.
            entityManager.QueueAndWaitUpdateWorkItem(() => workItem());
        }

        public static void QueueUpdateWorkItem(this IEntityManager entityManager, VoidDelegate workItem)
        {
            entityManager.QueueUpdateWorkItem(() => workItem());
        }
    }
}
