using Lantedor.Platform.Windows.Controls.Search.Providers;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    /// <summary>
    /// Default view for the search operation
    /// </summary>
    public sealed class DefaultSearchResultView : SearchResultView<SearchProviderBase>
    {
        /// <summary>
        /// Construct a new DefaultSearchResultView.
        /// </summary>
        /// <param name="searchProvider">The search provider to feed the model.</param>
        public DefaultSearchResultView(SearchProviderBase searchProvider) : base(searchProvider)
        {}
    }
}
