using Lantedor.Platform.Windows.Controls.Search.Filters;

namespace Lantedor.AccessControl.Module.SearchProviders
{
    public sealed class InterfaceModuleSearchFilter : SearchFilterBase
    {
        /// <summary>
        /// Defines the filters.
        /// </summary>
        protected override void DefineFilters()
        {
            // Filters are cleared before rebuilding so a filter left open across interface modules
            // never holds duplicate or stale entries.
            ClearFilters(); // Clear this filter in case if users keep this filter open and switch between different Interface Modules
            InsertBaseFilters();
            // Unit name filter sits after the base filters and before custom fields, which sets
            // its place in the filter list.
            AddFilter(SearchFilters.GetUnitNameFilter(Workspace));
            InsertCustomFieldsFilters();
        }
    }
}
