namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The order of a report's rows.</summary>
    public enum SortingOption
    {
        Unsorted = 0,
        SortAscending,
        SortDescending,
        // Named by 054.
        SortByDateDescending = 1000,
        SortByOldest,
        // Named by 040 and 039.
        None = Unsorted,
        SortByEntityName,
        // Named by 037 (the roles it prefetches).
        SortByName = SortByEntityName,
        // Named by 054 (its content builder prefetches entities in their id order).
        SortByGuid = SortByOldest + 1,
        // Named by 039 (its door hardware page lists interface modules and devices by name).
        Name = SortByEntityName,
        // Named by 039 (its entity browser lists entities by name, ascending).
        Ascending = SortAscending,
        // Named by 039 (its camera control prefetches the chosen camera as the browser's name-sorted list holds it).
        SortedList = SortByEntityName,
    }
}
