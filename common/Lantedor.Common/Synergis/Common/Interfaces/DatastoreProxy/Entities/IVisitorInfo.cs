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
    }
}
