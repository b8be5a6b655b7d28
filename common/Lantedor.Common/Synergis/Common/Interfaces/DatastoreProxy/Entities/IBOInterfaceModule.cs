using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An interface module (board) of an access-control unit; UniqueId is "BoardType_interface".</summary>
    public partial interface IBOInterfaceModule : IBOEntity
    {
        /// <summary>The devices (inputs, outputs, readers) of the module.</summary>
        IEnumerable<Guid> Devices { get; }

        string UniqueId { get; }
    }
}
