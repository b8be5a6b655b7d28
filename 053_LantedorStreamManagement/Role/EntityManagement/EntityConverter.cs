using System.Linq;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.StreamManagement.Role.EntityManagement
{
    /// <summary>Turns Directory entities into the role's stored records.</summary>
    internal class EntityConverter
    {
        private readonly IDatastoreProxy m_proxy;

        public EntityConverter(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        /// <summary>
        /// The server as the role stores it: its id and private addresses; the ports, limits and
        /// subnet keep their defaults until the server's configuration reaches the role.
        /// Null for no server.
        /// </summary>
        public LantedorServer ToLantedorServer(IBOServer server, bool isProxy)
        {
            if (server == null)
                return null;
            return new LantedorServer
            {
                Id = server.EntityGuid,
                IsProxy = isProxy,
                PrivateAddressList = new PrivateAddressList((server.PrivateAddresses ?? new string[0]).Select(a => new PrivateAddress(a))),
            };
        }
    }
}
