/*
 * Runs a credential request history report as an asynchronous activity-trail query. Execute copies
 * the filter's time range, activity types, users, cardholders, credentials and custom-field
 * criteria into a card request query, then starts the query through the proxy and stores the
 * returned cookie. SubscribeProxy must have attached OnProxyActivityTrailsQueryCompleted for the
 * answer to arrive. The completion handler ignores answers whose cookie does not match; otherwise
 * it merges the data, raises DataReceived, reports timeouts, empty results or failures, and
 * signals completion. Field creation tries BuildField's fixed set of request fields, then the
 * proxy report builder, then the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Reporting.Templates;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// Regards data about the entities in the Synergis system. It is the report about all Credentials.
    /// </summary>
    [Lantedor.Synergis.Reporting.Report("{626D1D32-63DF-4060-9A84-389E8C6080E6}", 8641, "{789E8929-5211-47bc-B834-2F27513D332C}", Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.CredentialRequestHistory, Lantedor.AccessControl.Resources.Images.LargeImage.CredentialRequestHistory, 3865, 8642, Lantedor.TechnologyType.AccessControl)]
    [DrillDown(Lantedor.Synergis.Common.Enumerations.EntityType.Credential)]
    [ExportFullReport(false)]
    [PrivilegeSecurity("{FA60A172-33E1-433E-AAFF-CDBE0355706D}")]
    [ReportPageLayout(PageLayout.Landscape)]
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [Lantedor.Synergis.Common.Interfaces.Tasks.CustomSecurity(typeof(CredentialRequestHistoryReportCustomSecurity))]
    public class CredentialRequestHistoryReport : ActivityReportBase
    {
        #region Constants

        /// <summary>
        /// Field Activities.
        /// </summary>

        public const string ActivitiesField = "Activities";

        /// <summary>
        /// Field ActivityTypeName.
        /// </summary>
        public const string ActivityTypeNameField = "ActivityTypeName";

        /// <summary>
        /// Field CardholderCustomFields.
        /// </summary>
        public const string CardholderCustomFieldsField = "CardholderCustomFields";

        /// <summary>
        /// Field CredentialCustomFields.
        /// </summary>
        public const string CredentialCustomFieldsField = "CredentialCustomFields";

        /// <summary>
        /// Field CredentialName.
        /// </summary>
        public const string CredentialNameField = "CredentialName";

        /// <summary>
        /// Field EventTimestamp.
        /// </summary>
        public const string EventTimestampField = "EventTimestamp";

        /// <summary>
        /// Field ImactedEntityId2.
        /// </summary>
        public const string ImpactedEntityId2Field = "ImactedEntityId2";

        /// <summary>
        /// Field Print Username.
        /// </summary>
        public const string PrintUsernameField = "PrintUsernameEmail";
        /// <summary>
        /// Request Reason.
        /// </summary>
        public const string RequestReasonColumn = "Description";

        /// <summary>
        /// Field RequestReason.
        /// </summary>
        public const string RequestReasonField = "RequestField";

        /// <summary>
        /// Field UserEmail.
        /// </summary>
        public const string UserEmailField = "RequesterEmail";

        /// <summary>
        /// Field Username.
        /// </summary>
        public const string UsernameField = "Username";

        #endregion Constants

        #region Private Methods

        /// <summary>
        /// Proxy has received credential request history report.
        /// </summary>
        /// <param name="nCookie"> Cookie instance. </param>
        /// <param name="bResult"> Successful? </param>
        /// <param name="dt"> Resulting data set. </param>
        /// <param name="objError"> Error data. </param>
        private void OnProxyActivityTrailsQueryCompleted(int nCookie, bool bResult, ActivityTrailDataSet.ActivityReportDataTable dt, Lantedor.Synergis.Common.SystemError objError)
        {
            // The cookie comes from the BeginActivityTrailsQuery call in Execute. An answer
            // carrying any other cookie, such as one from an earlier run, is ignored without
            // raising data or completion events.
            if (this.VerifyCookie(nCookie)) {
                if (bResult) {
                    // The received table is merged into the result and then disposed, so
                    // MergeResult must take what it needs before this returns. A null table still
                    // leads to DataReceived.
                    if (dt != null) {
                        this.Result.MergeResult(dt);
                        dt.Dispose();
                    }
                    DataReceivedEventArgs e = new DataReceivedEventArgs();
                    this.OnDataReceived(e);
                    // A timeout is reported as an error even though the call succeeded, after
                    // whatever rows arrived have been merged and announced.
                    if (objError != null && objError.ErrorType == ErrorType.Timeout) {
                        base.ThrowError(new Lantedor.Synergis.Reporting.ReportQueryError(Severity.Error, ReportError.QueryTimeout, string.Empty, (List<SubReportQueryResult>)null));
                    }
                    else if (this.Result.Count == 0) {
                        IBOSystemConfiguration iboSystemConfiguration = null;
                        if (this.Proxy != null) {
                            iboSystemConfiguration = this.Proxy.EntityManager.SystemConfiguration;
                        }
                        if (iboSystemConfiguration != null && !iboSystemConfiguration.IsEnabledAuditLog(ActivityType.CLPRequestApproved) && !iboSystemConfiguration.IsEnabledAuditLog(ActivityType.CLPRequestDenied) && !iboSystemConfiguration.IsEnabledAuditLog(ActivityType.CLPRequestExpired) && !iboSystemConfiguration.IsEnabledAuditLog(ActivityType.CLPRequestPending)) {
                            base.ThrowError(new Lantedor.Synergis.Reporting.ReportQueryError(Severity.Warning, ReportError.QueryConfigurationIssue, TLanguage.GetString(9951), (List<SubReportQueryResult>)null));
                        }
                    }
                }
                else {
                    // On failure the message is chosen in this order. A PermissionUpdated error
                    // becomes a configuration issue with its resource text. Otherwise the error's
                    // Origin text is used, else its resource text when ResourceId is not -1, else
                    // an empty string.
                    string message = string.Empty;
                    ReportError reportError = ReportError.QueryError;
                    if (objError.ErrorType == ErrorType.PermissionUpdated) {
                        reportError = ReportError.QueryConfigurationIssue;
                        message = TLanguage.GetString(objError.ResourceId);
                    }
                    else if (objError.Origin != null) {
                        message = objError.Origin.ToString();
                    }
                    else if (objError.ResourceId != -1) {
                        message = TLanguage.GetString(objError.ResourceId);
                    }
                    base.ThrowError(new Lantedor.Synergis.Reporting.ReportQueryError(reportError, message));
                }
                // Completion is signalled after both success and failure, so each matching answer
                // produces one completion.
                base.OnCompleted();
            }
        }

        #endregion Private Methods

        #region Public and Override Methods

        /// <summary>
        /// Build Field.
        /// </summary>
        /// <param name="workspace">Run-time context.</param>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Field.</returns>
        public static Lantedor.Synergis.Common.Interfaces.Reporting.IField BuildField(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName)
        {
            // Each known request-history name gets a fixed field type and numeric argument.
            // Unknown names go to the proxy report builder, and a null result from it makes
            // CreateField use the base class.
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;
            switch (fieldName) {
                case ActivitiesField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(ActivitiesField, typeof(Lantedor.Synergis.Common.Enumerations.ActivityType), true, 8651);
                    break;
                case ActivityTypeNameField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(ActivityTypeNameField, typeof(string), true, 7234);
                    break;
                case UsernameField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(UsernameField, typeof(string), true, 8652);
                    break;
                case UserEmailField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(UserEmailField, typeof(string), true, 8653);
                    break;
                case RequestReasonField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(RequestReasonField, typeof(string), true, 8654);
                    break;
                case PrintUsernameField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(PrintUsernameField, typeof(string), true, 8655);
                    break;
                case CredentialNameField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(CredentialNameField, typeof(string), true, 1890);
                    break;
                case CredentialCustomFieldsField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(CredentialCustomFieldsField, typeof(string), true, 8649);
                    break;
                case CardholderCustomFieldsField:
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(CardholderCustomFieldsField, typeof(string), true, 8648);
                    break;
                case ImpactedEntityId2Field:
                    // This field is typed Guid and built with false where the others pass true,
                    // and it takes a string argument instead of a number. The constant's value is
                    // spelled ImactedEntityId2, so lookups must use that exact text.
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(ImpactedEntityId2Field, typeof(Guid), false, "CredentialId");
                    break;
                case EventTimestampField:
                    // The timestamp gets a date-time display template for the screen and, for
                    // printing, a converter that turns the UTC value into text. Both are bound to
                    // the workspace and the field name.
                    DataTemplate dataTemplate = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, EventTimestampField);
                    field = new Lantedor.Synergis.Windows.Data.Fields.Field(EventTimestampField, typeof(DateTime), true, 8650, dataTemplate) {
                        PrintValueConverter = new UtcTimeToStringConverter(workspace, EventTimestampField)
                    };
                    break;
                default:
                    field = Lantedor.Synergis.Reporting.ProxyReport.BuildField(workspace, fieldName);
                    break;
            }
            return field;
        }

        /// <summary>
        /// Create the field.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField CreateField(string fieldName)
        {
            // BuildField's definitions win over the base class for every name in its switch.
            return BuildField(this.Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// Execute the query.
        /// </summary>
        public override void Execute()
        {
            // The base step runs first. The filter and query read afterwards are expected to be
            // the types built by CreateReportFilter and CreateReportQuery, and each criterion
            // below is copied only when it is set.
            base.Execute();
            CredentialRequestHistoryReportFilter credentialRequestHistoryReportFilter = this.Filter as CredentialRequestHistoryReportFilter;
            CardRequestReportQuery cardRequestReportQuery = this.ReportQuery as CardRequestReportQuery;
            // The timestamp criterion is flattened by the base FlattenTime helper into a concrete
            // time range on the query.
            if (credentialRequestHistoryReportFilter.EventTimestamp != null) {
                cardRequestReportQuery.TimeRange = this.FlattenTime(credentialRequestHistoryReportFilter.EventTimestamp);
            }
            // Activities are appended one by one; a null list is treated like no selection.
            if (credentialRequestHistoryReportFilter.Activities != null && credentialRequestHistoryReportFilter.Activities.ItemsList != null) {
                foreach (ActivityType item in credentialRequestHistoryReportFilter.Activities.ItemsList) {
                    cardRequestReportQuery.ActivitiesSelected.Add(item);
                }
            }
            // Only the included entities of the requesting and printing user criteria are passed
            // on, each to its own query list.
            if (credentialRequestHistoryReportFilter.RequestingUsers != null) {
                foreach (Guid requestingUser in credentialRequestHistoryReportFilter.RequestingUsers.IncludedEntities) {
                    cardRequestReportQuery.RequestingUsersEntities.Add(requestingUser);
                }
            }
            if (credentialRequestHistoryReportFilter.PrintingUsers != null) {
                foreach (Guid printingUser in credentialRequestHistoryReportFilter.PrintingUsers.IncludedEntities) {
                    cardRequestReportQuery.PrintingUsersEntities.Add(printingUser);
                }
            }
            // Cardholder criteria may mix cardholders and cardholder groups, which the query takes
            // in separate lists. Each id is resolved through the entity manager: cardholders go to
            // ImpactedEntities and groups go to CardholderGroups. Ids that resolve to neither
            // type, or to nothing, are left out.
            if (credentialRequestHistoryReportFilter.Cardholders != null) {
                List<Guid> cardholders = new List<Guid>();
                List<Guid> cardholderGroups = new List<Guid>();
                foreach (Guid entityId in credentialRequestHistoryReportFilter.Cardholders.IncludedEntities) {
                    IBOEntity entity = this.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    if (entity is Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholder) {
                        cardholders.Add(entityId);
                    }
                    else if (entity is Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholderGroup) {
                        cardholderGroups.Add(entityId);
                    }
                }
                foreach (Guid cardholder in cardholders) {
                    cardRequestReportQuery.ImpactedEntities.Add(cardholder);
                }
                foreach (Guid cardholderGroup in cardholderGroups) {
                    cardRequestReportQuery.CardholderGroups.Add(cardholderGroup);
                }
            }
            // Custom-field ranges for cardholders and credentials go to separate query lists.
            // Cardholders are the primary impacted entities and credentials the secondary ones,
            // matching where the credential ids are placed below.
            if (credentialRequestHistoryReportFilter.CardholderCustomFields != null) {
                foreach (Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange filterValue in credentialRequestHistoryReportFilter.CardholderCustomFields.FilterValues) {
                    cardRequestReportQuery.CustomFieldsImpactedEntities.Add(filterValue);
                }
            }
            if (credentialRequestHistoryReportFilter.Credentials != null) {
                foreach (Guid impactedEntitiesSecondaryId in credentialRequestHistoryReportFilter.Credentials.IncludedEntities) {
                    cardRequestReportQuery.ImpactedEntitiesSecondary.Add(impactedEntitiesSecondaryId);
                }
            }
            if (credentialRequestHistoryReportFilter.CredentialCustomFields != null) {
                foreach (Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange credentialFilterValue in credentialRequestHistoryReportFilter.CredentialCustomFields.FilterValues) {
                    cardRequestReportQuery.CustomFieldsImpactedEntitiesSecondary.Add(credentialFilterValue);
                }
            }
            // The query starts only when the proxy is a TDSProxy. The returned cookie is what the
            // completion handler checks, so with any other proxy no query is sent and no
            // completion arrives.
            TDSProxy dsProxy = this.Proxy as TDSProxy;
            if (dsProxy != null) {
                base.Cookie = dsProxy.WFActivityTrails.BeginActivityTrailsQuery(cardRequestReportQuery);
            }
        }

        /// <summary>
        /// Retrieves/Builds the field associated with the specified name.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Field.</returns>
        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;
            // Held fields are reused. Otherwise the two access point name fields are built here,
            // other names go to the base lookup, and any non-null result is inserted so the next
            // lookup finds it held.
            if (base.ContainsField(fieldName)) {
                field = base.GetField(fieldName);
            }
            else {
                switch (fieldName) {
                    case "AccessPointGroupName":
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 2004);
                        break;
                    case "AccessPointName":
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 2005);
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }
                if (field != null) {
                    this.InsertField(field);
                }
            }
            return field;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Create the report filter.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportFilterBase CreateReportFilter()
        {
            return new CredentialRequestHistoryReportFilter();
        }

        /// <summary>
        /// Create the query for report.
        /// </summary>
        protected override Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
        {
            // TopResult and MaxResultsCount both take the report's maximum result count, which
            // caps the rows the query asks for.
            return new CardRequestReportQuery() {
                TopResult = this.MaximumResultCount,
                MaxResultsCount = this.MaximumResultCount
            };
        }

        /// <summary>
        /// Create the result for the report.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportResultBase CreateReportResult()
        {
            return new CredentialRequestHistoryReportResult();
        }

        /// <summary>
        /// Insert default field.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Custom-field columns for both cardholders and credentials are added after the fixed
            // columns, matching the two custom-field filters that Execute copies into the query.
            this.InsertField("EventTimestamp", true);
            this.InsertField("ActivityTypeName", true);
            this.InsertField("RequestField", true);
            this.InsertField("CardholderFirstName", true);
            this.InsertField("CardholderLastName", true);
            this.InsertField("CardholderPicture", true, true);
            this.InsertField("CredentialName", new bool?(true));
            this.InsertField("UserName", new bool?(true));
            this.InsertField("RequesterEmail", new bool?(true));
            this.AddCorrespondingCustomFields(EntityType.Cardholder);
            this.AddCorrespondingCustomFields(EntityType.Credential);
            // Rows are sorted newest first by event timestamp.
            this.Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Descending));
        }

        /// <summary>
        /// Subscribe proxy.
        /// </summary>
        protected override void SubscribeProxy()
        {
            // The completion handler is attached after the base subscription; the results of
            // Execute's query arrive only through this handler.
            base.SubscribeProxy();
            TDSProxy dsProxy = this.Proxy as TDSProxy;
            if (dsProxy != null) {
                dsProxy.WFActivityTrails.EventActivityTrailsQueryCompleted += new VoidDelegate<int, bool, ActivityTrailDataSet.ActivityReportDataTable, Lantedor.Synergis.Common.SystemError>(this.OnProxyActivityTrailsQueryCompleted);
            }
        }

        /// <summary>
        /// Unscribe proxy.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            // Removing a newly created delegate works because delegates with the same target and
            // method compare equal, so this detaches the handler attached in SubscribeProxy.
            base.UnsubscribeProxy();
            TDSProxy dsProxy = this.Proxy as TDSProxy;
            if (dsProxy != null) {
                dsProxy.WFActivityTrails.EventActivityTrailsQueryCompleted -= new VoidDelegate<int, bool, ActivityTrailDataSet.ActivityReportDataTable, Lantedor.Synergis.Common.SystemError>(this.OnProxyActivityTrailsQueryCompleted);
            }
        }

        #endregion Override Methods
    }
}
