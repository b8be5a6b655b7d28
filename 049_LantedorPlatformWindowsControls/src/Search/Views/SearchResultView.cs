using Lantedor.Platform.Windows.Controls.Search.Providers;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    /// <summary>
    /// Base class for creating a dynamic resource result view.
    /// </summary>
    /// <typeparam name="TSearchProvider">The search provider type for this view.</typeparam>
    public class SearchResultView<TSearchProvider> : SearchResultViewBase where TSearchProvider : SearchProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultView&lt;TSearchProvider&gt;"/> class.
        /// </summary>
        /// <param name="searchProvider">The search provider.</param>
        public SearchResultView(TSearchProvider searchProvider)
        {
            // Kept for BuildView, which reads the provider's fields to create the columns.
            SearchProvider = searchProvider;
        }
    }
}
