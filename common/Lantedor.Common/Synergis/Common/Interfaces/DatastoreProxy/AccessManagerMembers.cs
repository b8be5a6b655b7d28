// Members of the Directory's entities that the Access Manager role (037) reads and writes.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBORole
    {
        /// <summary>The role's whole configuration document (its XmlRole, which holds the specific XML).</summary>
        string XmlInfo { get; set; }
        /// <summary>The entities the role holds (its units).</summary>
        IEnumerable<Guid> NetworkChildren { get; }
    }
}
