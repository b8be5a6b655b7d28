/*
 * Chooses which search filters a cardholder-style search offers, based on which of the cardholder,
 * cardholder group and credential entity types are selected. DefineFilters rebuilds the list each
 * time it runs. It clears the list, adds type-specific filters, and then adds the description and
 * partition filters shared by every search. When several types are mixed it also adds an
 * entity-type filter, and it ends with the role and custom-field filters supplied by
 * SearchFilterBase.
 */
using Lantedor.Platform.Windows.Controls.Search.Binner.Filters;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using System.Collections.Generic;
using TLanguage = Lantedor.Sentinel.Resources.TLanguage;

namespace Lantedor.AccessControl.Module.SearchProviders
{
    public class CardholderCommonSearchFilter : SearchFilterBase
    {
        /// <summary>
        /// Builds the filter list from the current EntityTypes. A null EntityTypes makes all three
        /// flags false, so only the description, partition, role and custom-field filters are
        /// added.
        /// </summary>
        protected override void DefineFilters()
        {
            // Clearing first makes each call start from an empty list rather than adding to the
            // filters of a previous call.
            this.ClearFilters();

            bool isCardholder = EntityTypes != null && EntityTypes.Contains(EntityType.Cardholder);
            bool isCardholderGroup = EntityTypes != null && EntityTypes.Contains(EntityType.CardholderGroup);
            bool isCredential = EntityTypes != null && EntityTypes.Contains(EntityType.Credential);

            if (isCardholder)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDateTimeFilter(TLanguage.GetString(1731), "CardholderActivationDate", this.Workspace)); //Activation Date
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDateTimeFilter(TLanguage.GetString(828), "CardholderExpirationDate", this.Workspace)); //Expiration Date
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEnumerationFilter<AccessStatus>(TLanguage.GetString(2346), "AccessStatus", typeof(AccessStatus), new List<AccessStatus> { AccessStatus.Active, AccessStatus.ExtendedUnlock, AccessStatus.Disabled }, this.Workspace)); //Status
            }

            // The generic name filter is offered only when credentials or groups are involved; a
            // cardholder-only search uses the first and last name filters added further down.
            if (isCredential || isCardholderGroup)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetNameFilter(this.Workspace));
            }

            // This block and the next are mutually exclusive, so the groups filter is added once
            // whenever cardholders are included: here for cardholders without credentials, and
            // below for cardholders with credentials.
            if (isCardholder && !isCredential)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEntityFilter(TLanguage.GetString(1941), "CardholderGroups", EntityType.CardholderGroup, this.Workspace)); //Groups
            }

            // Mixed cardholder and credential searches get a credential status filter whose value
            // list adds Lost and Stolen to the cardholder status values. They also get the groups
            // filter and the credential data filter.
            if (isCardholder && isCredential)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEnumerationFilter<AccessStatus>(TLanguage.GetString(2347), "CredentialStatus", typeof(AccessStatus), new List<AccessStatus> { AccessStatus.Active, AccessStatus.Lost, AccessStatus.ExtendedUnlock, AccessStatus.Disabled, AccessStatus.Stolen }, this.Workspace)); // Credential Status
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEntityFilter(TLanguage.GetString(1941), "CardholderGroups", EntityType.CardholderGroup, this.Workspace)); //Groups
                this.AddFilter((CredentialFilter.GetCredentialDataFilter(this.Workspace)));
            }

            if (isCardholder)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetFirstNameFilter(this.Workspace));
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetLastNameFilter(this.Workspace));
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetStringFilter(TLanguage.GetString(1885), "CardholderEmail", this.Workspace)); //Email
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEnumerationFilter<SearchAssignments>(TLanguage.GetString(4511), "CardholderPicture", typeof(SearchAssignments), new List<SearchAssignments> { SearchAssignments.Yes, SearchAssignments.No }, this.Workspace, false)); //Picture
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetStringFilter(TLanguage.GetString(11508), "CredentialName", this.Workspace)); //Credential Name
            }

            if (isCardholderGroup)
            {
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetCardholderTypeFilter(this.Workspace));
            }

            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetDescriptionFilter(this.Workspace));
            this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetPartitionFilter(this.Workspace));

            // Here we can have a combination of EntityTypes from Cardholder, CardholderGroup and Credential
            // We don't want to display the same result twice, for example a cardholder mached filter 1 and matched the filter 3
            // with AllConditionsMustBeTrue. In this case, the search provider should only return one search result, and should
            // not return the cardholder twice, because we match both filter with distinct EntityTypes.
            if (this.EntityTypes != null && this.EntityTypes.Count > 1)
            {
                // Example: EntityTypes = {Cardholder, Credential} gives Count 2, so this filter is
                // added with the mask list; a search over a single type never gets it.
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEntityTypesFilter(this.EntityTypes, this.EntityTypeMaskList, this.Workspace));
            }

            if (isCredential)
            {
                // Credential searches can also be narrowed by assignment and by the cardholder
                // entity they are linked to.
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetCredentialAssignmentsFilter(this.Workspace));
                this.AddFilter(Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilters.GetEntityFilter(TLanguage.GetString(146), "Cardholder", EntityType.Cardholder, this.Workspace)); //Card holder
            }

            // The base-class role and custom-field filters are appended last, after all the
            // type-specific ones.
            this.InsertRoleFilter();
            this.InsertCustomFieldsFilters();
        }
    }
}
