using Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Keeps the one <see cref="EntityManager"/> of the process, on the directory proxy the client module hands
    /// in when it loads; plug-in controls reach cardholders, credentials and users through it.
    /// </summary>
    public static class EntityManagerFactory
    {
        public static IEntityManager EntityManager { get; private set; }

        /// <summary>Makes the entity manager on the proxy; a second call replaces (and disposes) the first one.</summary>
        public static void Initialize(IDatastoreProxy proxy)
        {
            var previous = EntityManager;
            EntityManager = new EntityManager(proxy);
            previous?.Dispose();
        }
    }
}
