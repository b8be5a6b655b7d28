// Written from their callers in 049 (the cardholder and logged-on-user browser items).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>
    /// A page of the top-level entities of one type: the entities of that type that have no
    /// parent of their own type (cardholders outside groups, users outside user groups, ...),
    /// optionally only the members of one partition.
    /// </summary>
    public abstract class RootEntitiesPageQuery : EntityQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RootEntitiesPageQuery"/> class.
        /// </summary>
        protected RootEntitiesPageQuery(EntityType entityType)
        {
            EntityType = entityType;
            Page = 1;
            PageSize = 100;
        }

        /// <summary>Gets the type of the entities listed.</summary>
        public EntityType EntityType { get; }

        /// <summary>Gets or sets the partition the entities must be members of; Guid.Empty for any.</summary>
        public Guid SpecificPartition { get; set; }

        /// <summary>Gets or sets the data groups loaded for the entities found.</summary>
        public ValidFlags ValidFlag { get; set; }

        /// <summary>Gets or sets the number of entities per page.</summary>
        public int PageSize { get; set; }

        /// <summary>Gets or sets the 1-based number of the page.</summary>
        public int Page { get; set; }
    }

    /// <summary>A page of the users that belong to no user group.</summary>
    public class UserRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public UserRootEntitiesPageQuery()
            : base(EntityType.User)
        {
        }
    }

    /// <summary>A page of the cardholders that belong to no cardholder group.</summary>
    public class CardholderRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public CardholderRootEntitiesPageQuery()
            : base(EntityType.Cardholder)
        {
        }
    }

    /// <summary>A page of the credentials that are assigned to no cardholder.</summary>
    public class CredentialRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public CredentialRootEntitiesPageQuery()
            : base(EntityType.Credential)
        {
        }
    }
}
