/*
 * Builds the visitor manager report on top of the cardholder manager report: ApplyFilter narrows
 * the cardholder page query to visitors and maps the check-in date, escort and mandatory escort
 * filters onto it, while GetField supplies the visitor-specific columns. The report uses its own
 * filter and result types, starts with a default set of visitor columns sorted by last name, and
 * its configuration keeps it out of client lists.
 */
using System.ComponentModel;
using System.Data;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Services.Persistences;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Create a new visitor report
    /// </summary>
    [ExportFullReport(true)]
    [Report("{616D34E9-6F94-4647-B975-31F4AE1DD894}", 1032, "{789E8929-5211-47bc-B834-2F27513D332C}", (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)434, (Lantedor.AccessControl.Resources.Images.LargeImage)16)]
    [ReportConfiguration(typeof(VisitorManagerReportConfiguration))]
    [PrivilegeSecurity("A71E8CB5-AF6B-481f-B285-72AFA1865F93")]
    public class VisitorManagerReport : CardholderManagerReport
    {
        /// <summary>
        /// The visitor access check result (Allowed, Denied).
        /// </summary>
        public const string VisitorAccessStatusNameField = "VisitorAccessStatusName";

        #region Methods
        /// <summary>
        /// Gets the field based on field name
        /// </summary>
        /// <param name="fieldName">the field name</param>
        /// <returns>a field corresponding to the field name</returns>
        public override IField GetField(string fieldName)
        {
            // A field already registered is returned through the base class; otherwise one is
            // built, registered with InsertField and found by ContainsField on later calls.
            IField field;

            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    //Default fields
                    case DescriptionField:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(string), true, 118);
                        break;
                    case VisitorAccessStatusNameField:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(string), true, 1919);
                        break;
                    case Windows.Data.Fields.ExtendedDataColumnNames.VisitorCheckinDate:
                        {
                            // The check-in date is stored as a DateTime and shown as text through
                            // a UTC time converter, one instance serving both display and print.
                            Windows.Data.Fields.Field checkinField = new Windows.Data.Fields.Field(fieldName, typeof(System.DateTime), true, TLanguage.GetString(TLanguage.TID.CheckInDate));
                            var checkinFieldConverter = new UtcTimeToStringConverter(Workspace, fieldName);
                            checkinField.DisplayValueConverter = checkinFieldConverter;
                            checkinField.PrintValueConverter = checkinFieldConverter;
                            field = checkinField;
                            break;
                        }
                    case Windows.Data.Fields.ExtendedDataColumnNames.VisitorEscort:
                        // The escort column holds the escort's Guid rather than a name.
                        field = new Windows.Data.Fields.Field(fieldName, typeof(System.Guid), true, TLanguage.GetString(TLanguage.TID.Escort));
                        break;
                    case Windows.Data.Fields.ExtendedDataColumnNames.EscortMandatory:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(bool), true, TLanguage.GetString(11003));
                        break;
                    case CardholderLastAccessPointResult:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(string), true, 1897);
                        break;
                    default:
                        // Names not handled here are left to the cardholder manager report, which
                        // may return null.
                        field = base.GetField(fieldName);
                        break;
                }

                // Only a built field is registered, so a null result adds nothing to the field
                // set.
                if (field != null)
                {
                    InsertField(field);
                }

            }
            return field;
        }

        /// <summary>
        /// Applies filters to a query based on a filter
        /// </summary>
        /// <param name="query">the page query</param>
        /// <returns>true if a filter is applied</returns>
        protected override bool ApplyFilter(CardholderPageQuery query)
        {
            // When the base class applies no filter, the visitor criteria are skipped too and
            // false is returned.
            if (!base.ApplyFilter(query))
            {
                return false;
            }

            // Restricts the cardholder query to visitors.
            query.VisitorsOnly = true;

            var filter = Filter as VisitorManagerReportFilter;

            if (filter.CheckinDate != null)
            {
                // The check-in date filter is sent as the query's creation time range.
                query.CreationTime = FlattenTime(filter.CheckinDate);
            }
            // Escorts are added only when at least one is selected; an empty selection puts no
            // limit on escorts.
            if (filter.Escort != null && filter.Escort.IncludedEntities.Count > 0)
            {
                query.Escorts.AddRange(filter.Escort.IncludedEntities);
            }
            if (filter.MandatoryEscort != null && filter.MandatoryEscort.ItemsList != null && filter.MandatoryEscort.ItemsList.Count > 0)
            {
                // Selecting both Yes and No matches every visitor, so the query is left
                // unrestricted in that case.
                if (!(filter.MandatoryEscort.ItemsList.Contains(AskYesNo.Yes) && filter.MandatoryEscort.ItemsList.Contains(AskYesNo.No)))
                {
                    // Otherwise the first selected value decides: a list of only Yes asks for
                    // mandatory escort true, and a list of only No asks for false.
                    query.MandatoryEscort = (AskYesNo)filter.MandatoryEscort.ItemsList[0] == AskYesNo.Yes;
                }
            }

            return true;
        }

        /// <summary>
        /// Instantiate a new report filter
        /// </summary>
        /// <returns>a new report filter</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new VisitorManagerReportFilter();
        }

        /// <summary>
        /// Instantiate a new report result
        /// </summary>
        /// <returns>a new report result</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new VisitorManagerReportResult();
        }

        /// <summary>
        /// Insert the default fields to load at startup
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // The cardholder Guid is inserted after the visible fields and visitor custom fields
            // without the true/false flag.
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.CardholderFirstName, true);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.CardholderLastName, true);
            InsertField(Picture.PictureStoragePicture.CardholderPictureField, true, true);
            InsertField(VisitorAccessStatusNameField, true);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.CardholderActivationDate, true);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.CardholderExpirationDate, true);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.VisitorCheckinDate, true);
            InsertField(DescriptionField, false);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.VisitorEscort, true);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.EscortMandatory, false);
            InsertField(CardholderLastAccessPointResult, true);
            AddCorrespondingCustomFields(EntityType.Visitor);
            InsertField(Windows.Data.Fields.ExtendedDataColumnNames.CardholderGuid);

            // Results start sorted by cardholder last name, ascending.
            Result.SortDescriptions.Add(new SortDescription(Windows.Data.Fields.ExtendedDataColumnNames.CardholderLastName, ListSortDirection.Ascending));
        }
        #endregion

        /// <summary>
        /// Configuration class for the VisitorManagerReportType
        /// </summary>
        public class VisitorManagerReportConfiguration : ProxyReportConfiguration
        {
            /// <summary>
            /// Gets whether this report is available
            /// </summary>
            public override bool ShowInClients => false;
        }
    }
}
