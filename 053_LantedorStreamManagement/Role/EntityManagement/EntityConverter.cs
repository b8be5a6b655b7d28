using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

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
    }
}
