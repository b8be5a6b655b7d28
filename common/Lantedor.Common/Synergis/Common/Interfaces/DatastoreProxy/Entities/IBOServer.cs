using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A server of the system, as the Directory keeps it.</summary>
    public interface IBOServer : IBOEntity
    {
        /// <summary>The server's addresses on its own networks.</summary>
        IList<string> PrivateAddresses { get; }
    }
}
