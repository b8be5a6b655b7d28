namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    /// <summary>
    /// Default implementation for search filters. Filters that are not declared for a particular type of entity.
    /// </summary>
    public class DefaultSearchFilter : SearchFilterBase
    {
    }
}
