// Written from their callers in 049 (search dialog, presenter, providers and filters).
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>One searched value: the name of the filter it comes from and the filter's value.</summary>
    public interface ISearchCriteria
    {
        string FieldName { get; }

        object Value { get; }
    }

    /// <summary>The set of filters a search offers for its entity types.</summary>
    public interface ISearchFilter
    {
        void Initialize(IWorkspace workspace);
    }

    /// <summary>Runs paged entity searches from search criteria and keeps the results.</summary>
    public interface IEntitySearchProvider
    {
        /// <summary>Raised with the ids found once a query launched by <see cref="LaunchQuery"/> completes.</summary>
        event EventHandler<EntityQueryCompletedEventArgs> SearchCompleted;

        /// <summary>True when a handler is attached to <see cref="SearchCompleted"/>.</summary>
        bool AlreadySubscribeToSearchCompleted { get; }

        /// <summary>The columns of the results.</summary>
        IFieldCollection Fields { get; }

        /// <summary>The filters offered for this provider's entity types.</summary>
        ISearchFilter SearchFilter { get; }

        /// <summary>The query the next launch sends.</summary>
        IQuery Query { get; }

        /// <summary>The name of the results column holding the entity ids.</summary>
        string IdColumnName { get; }

        int Page { get; set; }

        int PageSize { get; set; }

        StringSearchMode SearchMode { get; set; }

        List<Guid> RoleTypes { get; set; }

        IList<ExternalSystemType> EntityOwnerTypes { get; set; }

        void AddSearchFields(List<ISearchCriteria> searchFields);

        void ClearSearchFields();

        /// <summary>Writes the search criteria into the query.</summary>
        void FillQuery();

        void LaunchQuery();

        /// <summary>Loads the data of the entities found, before they are read one by one.</summary>
        void PrefetchEntities(List<Guid> entities);

        /// <summary>Starts over from an empty query.</summary>
        void ResetQuery();
    }

    /// <summary>Creates the search provider that suits a set of entity types.</summary>
    public interface ISearchService
    {
        IEntitySearchProvider CreateEntitySearchProvider(IEntityTypeCollection entityTypes, IList<ApplicationType> applicationTypes, IList<Guid> roleTypes, IList<ExternalSystemType> entityOwnerTypes);
    }
}
