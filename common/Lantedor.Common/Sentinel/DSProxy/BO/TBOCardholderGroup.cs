// Written from its callers in 042 (the intrusion kit's group wrappers).
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a cardholder group.</summary>
    public abstract class TBOCardholderGroup : TBOEntity
    {
        /// <summary>The members of the group.</summary>
        public abstract ICollection<Guid> Members { get; }
    }
}
