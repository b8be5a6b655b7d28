// Written from its callers in 042 (the intrusion kit's cardholder wrapper).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a cardholder.</summary>
    public abstract class TBOCardholder : TBOEntity
    {
        public abstract string FirstName { get; set; }
        public abstract string LastName { get; set; }
        public abstract DateTime ActivationDate { get; set; }
        public abstract DateTime? ExpirationDate { get; set; }
        public abstract AccessStatus AccessStatus { get; set; }
        public abstract ICollection<Guid> CardholderGroups { get; }
        public abstract ICollection<Guid> Credentials { get; }
    }
}
