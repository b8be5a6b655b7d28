// Written from its callers in 039 (the unit's drill-down lists the doors among its linked entities).
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an access-control unit.</summary>
    public abstract class TBOAccessControlUnit : TBOEntity
    {
        /// <summary>The entities linked to the unit (its doors, elevators and zones among them).</summary>
        public abstract IEnumerable<Guid> LinkedEntities { get; }
    }
}
