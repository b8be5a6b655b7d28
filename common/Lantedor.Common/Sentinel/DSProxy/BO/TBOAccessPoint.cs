// Written from its callers in 039 (the area page lists the cardholders and rules of an access point's rules).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an access point.</summary>
    public abstract class TBOAccessPoint : TBOEntity
    {
        /// <summary>The access point's default rule (the cardholders granted there directly), or null.</summary>
        public abstract IBOAccessPointRule GetDefaultRule();

        /// <summary>The access rules applied to the access point, other than its default rule.</summary>
        public abstract List<Guid> GetNormalRules();
    }
}
