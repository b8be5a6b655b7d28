using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    /// <summary>
    /// Base class for creating dynamic search providers that does not depend
    /// on attributes. 
    /// </summary>
    /// <typeparam name="TProvider">The query type used by the provider.</typeparam>
    public abstract class SearchProvider<TProvider> : SearchProviderBase where TProvider : EntityPageQuery, new()
    {
        /// <summary>
        /// Builds the entity query.
        /// </summary>
        /// <returns>A new entity query.</returns>
        /// <remarks>This method is called by the constructor to create an 
        /// initial query.</remarks>
        protected override EntityPageQuery BuildQuery()
        {
            // Requires a parameterless constructor so each query starts fresh from its type.
            return new TProvider();
        }

        /// <summary>The provider's query, as its own query type (039's visitor search fills it so).</summary>
        public new TProvider Query
        {
            get { return (TProvider)base.Query; }
        }
    }
}
