using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>
    /// Makes the client connections to the Directory that services open for themselves (logged
    /// off; they log on through their Login). The server process installs the Directory client
    /// it runs with.
    /// </summary>
    public static class DatastoreProxyFactory
    {
        public static Func<IDatastoreProxy> CreateProxy { get; set; }

        /// <exception cref="InvalidOperationException">The process installed no Directory client.</exception>
        public static IDatastoreProxy Create()
        {
            var create = CreateProxy;
            if (create == null)
                throw new InvalidOperationException("No Directory client is installed in this process.");
            return create();
        }
    }
}
