// Written from its callers in 040 (the area presence and access reports read an area's people count and perimeter).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an area.</summary>
    public abstract class TBOArea : TBOEntity
    {
        /// <summary>The cardholders counted present in the area.</summary>
        public abstract IEnumerable<PeopleCountRecord> PeopleCount { get; }

        /// <summary>The access points on the area's perimeter.</summary>
        public abstract IEnumerable<Guid> PerimeterAccessPoints { get; }
    }
}
