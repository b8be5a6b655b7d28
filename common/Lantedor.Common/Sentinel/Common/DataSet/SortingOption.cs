namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>The order of a report's rows.</summary>
    public enum SortingOption
    {
        Unsorted = 0,
        SortAscending,
        SortDescending,
        // Named by 054.
        SortByDateDescending,
        SortByOldest,
    }
}
