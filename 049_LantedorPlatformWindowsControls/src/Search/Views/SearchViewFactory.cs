namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    /// <summary>
    /// The class to create SearchViewBase object.
    /// </summary>
    public class SearchViewFactory
    {
        /// <summary>
        /// Factory function to create a SearchResultViewBase object.
        /// </summary>
        /// <param name="searchProvider">Provider for the sources for the view.</param>
        /// <returns>SearchResultViewBase object</returns>
        public static SearchResultViewBase GetView(Providers.SearchProviderBase searchProvider)
        {
            // Always returns the default view whatever the provider type is.
            SearchResultViewBase view = new DefaultSearchResultView(searchProvider);

            return view;
        }
    }
}
