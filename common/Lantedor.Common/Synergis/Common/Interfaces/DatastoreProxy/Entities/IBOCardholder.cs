using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A person who holds credentials.</summary>
    public interface IBOCardholder : IBOEntity
    {
        // Read by 040's reports.
        string FirstName { get; }
        string LastName { get; }
        string EmailAddress { get; }
        AccessStatus AccessStatus { get; }
        DateTime ActivationDate { get; }
        DateTime ExpirationDate { get; }
        ExpirationMode ExpirationMode { get; }
        bool IsVisitor { get; }
        /// <summary>The credentials assigned to the cardholder.</summary>
        List<Guid> Credentials { get; }

        /// <summary>The cardholder's picture as stored (an encoded image), or null.</summary>
        byte[] Picture { get; }

        /// <summary>The permission level (threat levels let through only the levels up to theirs); int.MaxValue for none of its own.</summary>
        int AccessPermissionLevel { get; }
    }
}
