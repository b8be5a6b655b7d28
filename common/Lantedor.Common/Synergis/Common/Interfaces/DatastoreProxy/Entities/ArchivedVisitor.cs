using System;
using System.Collections.Generic;

// Written from its callers (040's visitor activity report queries an archived visitor by the cardholder it was).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor whose visit is over: kept as read when it was archived, with the cardholder it was.</summary>
    public class ArchivedVisitor : IVisitorInfo
    {
        public Guid CardholderId { get; set; }
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsArchived { get { return true; } }
        public IDictionary<Guid, object> CustomFields { get; } = new Dictionary<Guid, object>();
        public string EmailAddress { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime CheckinDate { get; set; }
        public DateTime CheckoutDate { get; set; }
        public byte[] Picture { get; set; }
        public Guid Escort { get; set; }
        public bool MandatoryEscort { get; set; }
        public string Description { get; set; }
    }
}
