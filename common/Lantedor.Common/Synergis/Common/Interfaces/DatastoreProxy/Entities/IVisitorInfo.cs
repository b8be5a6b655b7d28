using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor as the Directory knows it.</summary>
    public interface IVisitorInfo
    {
        string Name { get; }

        // Read by 040's visitor reports and visitor filter.
        Guid Guid { get; }

        string FirstName { get; }

        string LastName { get; }

        bool IsArchived { get; }

        /// <summary>The visitor's custom field values, by custom field guid.</summary>
        IDictionary<Guid, object> CustomFields { get; }

        // Read by 040's visitor reports and merge methods.
        string EmailAddress { get; }
        /// <summary>The visit's arrival and departure times.</summary>
        DateTime ActivationDate { get; }
        DateTime ExpirationDate { get; }
        DateTime CheckinDate { get; }
        DateTime CheckoutDate { get; }
        /// <summary>The id of the visitor's picture in the file cache (as a cardholder's); empty when it has none.</summary>
        Guid Picture { get; }
        /// <summary>The cardholder who escorts the visitor; Guid.Empty for none.</summary>
        Guid Escort { get; }
        bool MandatoryEscort { get; }
        /// <summary>The visitor's description (039's visitor tile).</summary>
        string Description { get; }
    }
}
