/*
 * Defines a credential report that builds a credential page query from its own filter type and
 * fills a result type that adds an access-status column. Field lookup goes through GetField, which
 * reuses fields already held, creates the description and external-system fields itself and
 * otherwise defers to the base class. CreateField tries BuildField before the base class. Query
 * building has two parts: CreateReportQuery sets the requested data flags and the assignment
 * state. ApplyFilter copies the description, partition, assignment and expiration criteria, but
 * only when the base filter step reports success.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Utils;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// Regards data about the entities in the Synergis system. It is the report about all Credentials.
    /// </summary>
    [Lantedor.Synergis.Reporting.Report("{8B0C8C21-8E55-43A1-BE80-F1FAFC578A76}", 1147, Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.CredentialManager, Lantedor.AccessControl.Resources.Images.LargeImage.CredentialManager)]
    [ReportConfiguration(typeof(CredentialManagerReportConfiguration))]
    [PrivilegeSecurity("E06ECF58-BFCE-42C6-890A-C4761158BD20")]
    [ExportFullReport(false)]
    [TaskConfiguration(ApplicationType.LantedorSynergis, ApplicationType.SecurityCenter)]
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public class CredentialManagerReport : CredentialStatusReport
    {
        #region Constants

        /// <summary>
        /// Field access status.
        /// </summary>
        public const string AccessStatusField = "CredentialAccessStatus";

        #endregion Constants

        #region Public Static Methods

        /// <summary>
        /// Build Field.
        /// </summary>
        /// <param name="workspace">Run-time context.</param>
        /// <param name="fieldName">Field name</param>
        /// <returns>Field</returns>
        public static Lantedor.Synergis.Common.Interfaces.Reporting.IField BuildField(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;
            // The credential name gets its own field with an image-and-name template. Every other
            // name is handed to the proxy report builder, which may return null, and CreateField
            // then falls back to the base class.
            if (fieldName == "CredentialName") {
                field = new Lantedor.Synergis.Windows.Data.Fields.Field("CredentialName", typeof(string), true, 1890, "CredentialImageAndNameDataTemplate");
            }
            else {
                field = Lantedor.Synergis.Reporting.ProxyReport.BuildField(workspace, fieldName);
            }
            return field;
        }

        #endregion Public Static Methods

        #region Public and overriden Methods

        /// <summary>
        /// Create a field.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField CreateField(string fieldName)
        {
            // Order matters here: BuildField's CredentialName field wins over anything the base
            // class would create for that name, and only a null from BuildField reaches
            // base.CreateField.
            return BuildField(this.Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// Retrieves/Builds the field associated with the specified name
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;
            // Fields the report already holds are returned as they are. New fields are inserted
            // below, so a later lookup of the same name takes this branch instead of building the
            // field again.
            if (base.ContainsField(fieldName)) {
                field = base.GetField(fieldName);
            }
            else {
                // Only the description and external-system fields are built by this class; their
                // numeric and template arguments are passed as given. Any other name goes to the
                // base lookup.
                switch (fieldName) {
                    case DescriptionField:
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 118);
                        break;
                    case "ExternalSystemName":
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 2529, "ExternalSystemImageAndNameDataTemplate");
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }
                // A null field means no builder knew the name. Inserting only non-null fields
                // keeps the field set free of empty entries.
                if (field != null) {
                    this.InsertField(field);
                }
            }
            return field;
        }

        /// <summary>
        /// Applys report filter to query grm credentials
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        protected override bool ApplyFilter(CredentialPageQuery query)
        {
            // The extra criteria below are copied only when the base filter step succeeded. On
            // failure the query is left as the base left it and false is returned.
            bool filterApplied = base.ApplyFilter(query);
            if (filterApplied) {
                CredentialManagerReportFilter credentialManagerReportFilter = base.Filter as CredentialManagerReportFilter;
                if (credentialManagerReportFilter != null) {
                    // An empty or missing description text adds no description condition, so the
                    // search mode is copied only together with a value.
                    if (credentialManagerReportFilter.Description != null && !string.IsNullOrEmpty(credentialManagerReportFilter.Description.Value)) {
                        query.Description = credentialManagerReportFilter.Description.Value;
                        query.DescriptionSearchMode = credentialManagerReportFilter.Description.SearchMode;
                    }
                    // A partition criterion always turns on ExpandPartitions along with its
                    // included and excluded lists. With no criterion, all three query members stay
                    // as the base set them.
                    if (credentialManagerReportFilter.Partition != null) {
                        query.Partition = credentialManagerReportFilter.Partition.IncludedEntities;
                        query.ExcludedPartitions = credentialManagerReportFilter.Partition.ExcludedEntities;
                        query.ExpandPartitions = true;
                    }
                    // Assignment maps to a three-state flag. Selecting both Assigned and
                    // Unassigned gives null, so neither state is singled out; only Assigned gives
                    // true; only Unassigned gives false; an empty selection leaves Assigned as it
                    // was. For example, a list holding just Unassigned yields query.Assigned =
                    // false.
                    if (credentialManagerReportFilter.Credential != null) {
                        if (credentialManagerReportFilter.Credential.ItemsList.Contains(SearchAssignments.Assigned) && credentialManagerReportFilter.Credential.ItemsList.Contains(SearchAssignments.Unassigned)) {
                            query.Assigned = null;
                        }
                        else if (credentialManagerReportFilter.Credential.ItemsList.Contains(SearchAssignments.Assigned)) {
                            query.Assigned = true;
                        }
                        else if (credentialManagerReportFilter.Credential.ItemsList.Contains(SearchAssignments.Unassigned)) {
                            query.Assigned = false;
                        }
                    }
                    // An absolute date range is flattened by the base helper. A relative one
                    // becomes a window that starts now, in UTC, and reaches forward by the given
                    // count of time units.
                    if (credentialManagerReportFilter.ExpirationDate != null) {
                        if (credentialManagerReportFilter.ExpirationDate.IsAbsolute) {
                            query.ExpirationDate = this.FlattenTime(credentialManagerReportFilter.ExpirationDate);
                        }
                        else {
                            query.ExpirationDate = CredentialManagerReport.FlattenRelativeTimeRange(credentialManagerReportFilter.ExpirationDate.Quanta, credentialManagerReportFilter.ExpirationDate.TimeUnit);
                        }
                    }
                }
            }
            else {
                filterApplied = false;
            }
            return filterApplied;
        }

        /// <summary>
        /// Create query of the report query.
        /// </summary>
        protected override Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
        {
            // The cast yields null if the base creates some other query type; then nothing is set
            // and null is returned.
            CredentialPageQuery credentialPageQuery = base.CreateReportQuery() as CredentialPageQuery;
            if (credentialPageQuery != null) {
                // The flag set is replaced rather than combined, so any flags the base set on this
                // query are dropped.
                credentialPageQuery.ValidFlag = ValidFlags.Name | ValidFlags.Role | ValidFlags.Status | ValidFlags.Partition | ValidFlags.CustomFields;
                CredentialManagerReportFilter credentialManagerReportFilter = this.Filter as CredentialManagerReportFilter;
                if (credentialManagerReportFilter != null && credentialManagerReportFilter.Credential != null) {
                    List<SearchAssignments> itemsList = (List<SearchAssignments>)credentialManagerReportFilter.Credential.ItemsList;
                    // Because && binds tighter than ||, this condition reads All || (Assigned &&
                    // Unassigned): selecting All alone, or both specific states, gives null.
                    // Otherwise the mapping matches ApplyFilter, which does not check All.
                    if (itemsList.Contains(SearchAssignments.All) || itemsList.Contains(SearchAssignments.Assigned) && itemsList.Contains(SearchAssignments.Unassigned)) {
                        credentialPageQuery.Assigned = null;
                    }
                    else if (itemsList.Contains(SearchAssignments.Assigned)) {
                        credentialPageQuery.Assigned = true;
                    }
                    else if (itemsList.Contains(SearchAssignments.Unassigned)) {
                        credentialPageQuery.Assigned = false;
                    }
                }
            }
            return credentialPageQuery;
        }

        /// <summary>
        /// Create instance of the report filter.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportFilterBase CreateReportFilter()
        {
            return new CredentialManagerReportFilter();
        }

        /// <summary>
        /// Create an instance of the report result.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportResultBase CreateReportResult()
        {
            return new CredentialManagerReportResult();
        }

        /// <summary>
        /// Insert the default fields for the report.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // The base fields are inserted first because the four cardholder fields hidden below
            // are looked up by name in the field set and must already be there. CredentialCode is
            // added with a false visibility flag.
            base.InsertDefaultFields();
            this.InsertField("CredentialCode", new bool?(false));
            base.Fields["CardholderFirstName"].IsVisible = false;
            base.Fields["CardholderLastName"].IsVisible = false;
            base.Fields["CardholderEmail"].IsVisible = false;
            base.Fields["CardholderStatus"].IsVisible = false;
        }

        #endregion Public Methods

        #region Private static Methods

        /// <summary>
        /// Flatten relative time range.
        /// </summary>
        /// <param name="quanta">Quanta.</param>
        /// <param name="timeUnit">Time unit.</param>
        private static DataRange<DateTime> FlattenRelativeTimeRange(int quanta, Lantedor.RelativeTimeUnit timeUnit)
        {
            // Start is the current UTC time, inclusive; end is start plus quanta times the tick
            // count of one unit, exclusive. If the addition goes past the DateTime range, Add
            // throws ArgumentOutOfRangeException, the catch keeps endTime at DateTime.MaxValue,
            // and the range stays open-ended. Example: quanta 3 with a one-day unit gives [now,
            // now + 3 days).
            DateTime dateTime = DateTime.UtcNow;
            DateTime endTime = DateTime.MaxValue;
            try {
                endTime = dateTime.Add(new TimeSpan(quanta * TimeHelper.GetTickCountPerTimeUnit(timeUnit)));
            }
            catch (ArgumentOutOfRangeException) {
            }
            return new DataRange<DateTime>(dateTime, Lantedor.FieldRangeType.Inclusive, endTime, Lantedor.FieldRangeType.Exclusive);
        }

        #endregion Private static Methods
    }
}
