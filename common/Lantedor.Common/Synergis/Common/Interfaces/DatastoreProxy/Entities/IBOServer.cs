using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A server of the system, as the Directory keeps it.</summary>
    public partial interface IBOServer : IBOEntity
    {
        /// <summary>The server's addresses on its own networks.</summary>
        IList<ServerPrivateAddress> PrivateAddresses { get; }

        /// <summary>The server's information service (054's restore wizard browses its folders); null when the server does not answer.</summary>
        Lantedor.Synergis.Common.Interfaces.Services.IServerInformationService GetServerInformationService();

        /// <summary>The roles the server runs (054's initial configuration finds the main server's archiver).</summary>
        IList<System.Guid> Roles { get; }

        /// <summary>The server's certificate (base 64 of its DER encoding) as the Directory holds it (053 answers it to the servers it routes through); empty when it has none.</summary>
        string Certificate { get; }
    }
}
