/*
 * Defines the filters for a visitor search. After clearing the list, it takes the base filters and
 * adds three date-only filters for activation, check-in and expiration. It then adds the first and
 * last name filters, followed by the custom-field filters.
 */
using Lantedor.Platform.Windows.Controls.Search.Filters;
using TLanguage = Lantedor.Sentinel.Resources.TLanguage;

namespace Lantedor.AccessControl.Module.SearchProviders
{
    public class VisitorSearchFilter : SearchFilterBase
    {
        protected override void DefineFilters()
        {
            this.ClearFilters();

            this.InsertBaseFilters();

            // Passing allowTime: false restricts these three filters to whole dates.
            // VisitorSearchProvider.FillQuery reads the activation and expiration keys and passes
            // them through FlattenTime.
            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDateTimeFilter(TLanguage.GetString(1731), "CardholderActivationDate", this.Workspace, allowTime: false));         //Activation Date
            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDateTimeFilter(TLanguage.GetString(3926), "CheckinDate", this.Workspace, allowTime: false));                     //Check-In Date
            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDateTimeFilter(TLanguage.GetString(828), "CardholderExpirationDate", this.Workspace, allowTime: false));            //Expiration Date

            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetFirstNameFilter(this.Workspace));
            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetLastNameFilter(this.Workspace));

            this.InsertCustomFieldsFilters();
        }
    }
}
