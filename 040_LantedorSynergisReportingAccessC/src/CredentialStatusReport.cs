/*
 * Runs the credential status report as an entity query rather than a report query. Execute lets
 * the base prepare, then asks ApplyFilter to translate CredentialStatusReportFilter into a
 * CredentialPageQuery. Only when ApplyFilter returns true does Execute raise Querying and start
 * the query through the entity manager. When a last-used criterion is set, ApplyFilter first runs
 * a separate unused-credential report query and blocks on it. It turns that query's rows into the
 * GUID list that limits the page query, or ends the report early on error, timeout or no match.
 * CreateReportQuery fixes the validity flags and status list when the query is created, and
 * GetField and InsertDefaultFields define the columns.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.AccessControl.DataModel.ReportQuery;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Platform.Windows.Controls.Search.Enumerations;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.DataSet.ReportQuery;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AccessControl.Filters;
    using Lantedor.Synergis.Windows.Converters;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Serialization;
    using Field = Windows.Data.Fields.Field;

    /// <summary>
    /// Report used to get credential status stored in the system
    /// </summary>
    [TaskConfiguration(new[] { ApplicationType.SecurityDesk, ApplicationType.ConfigTool })]
    [PrivilegeSecurity("76221cc8-61f7-46b0-9b05-65570700121f")]
    [ExportFullReport(true)]
    [Report("{6778C2C5-8650-49a4-A920-44A153159163}",
        (int) CommunReportID.CredentialStatusReport,
        "{340CEF30-B673-48de-A568-5C5E7FD6770B}",
        Sentinel.Common.Enumerations.Images.SmallImage.CredentialStatusReport,
        Lantedor.AccessControl.Resources.Images.LargeImage.CredentialStatusReport,
        (int) DescriptionID.CredentialStatusReportDescription,
        (int) NameID.CredentialStatusReportName,
        TechnologyType.Synergis)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public class CredentialStatusReport : AccessStatusReportBase, IEntityManagementReport
    {
        /// <summary>
        /// Credential description.
        /// </summary>
        public const string DescriptionField = "CredentialDescription";

        /// <summary>
        /// Credential Pin code.
        /// </summary>
        public const string PinCodeField = "CredentialStatus_PinCode";

        #region Public events

        /// <summary>
        /// Occurs when the query is about to be started.
        /// </summary>
        public event EventHandler Querying;

        #endregion

        #region Public methods

        /// <summary>
        /// Execute the Report
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            var query = ReportQuery as CredentialPageQuery;
            // ApplyFilter may already have ended the report with OnCompleted; its false result
            // then keeps Querying from being raised and the entity query from starting.
            if (ApplyFilter(query))
            {
                // Querying is raised before BeginEntityQuery, so handlers run before the query
                // starts; Cookie keeps the value BeginEntityQuery returns.
                OnQuerying();
                Cookie = Proxy.EntityManager.BeginEntityQuery(query);
            }
        }

        /// <summary>
        /// Gets field using its name. This function is used by import/export report. Returns null if the field is not a field of the report.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Field using its name.</returns>
        public override IField GetField(string fieldName)
        {
            IField retValue;
            // Only names not yet in the report reach the switch; whatever the switch builds is
            // inserted below, so later calls return the stored field.
            if (this.ContainsField(fieldName))
            {
                retValue = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    case "CredentialGuid":
                        // CredentialGuid is a Guid field created with its flag false, unlike the
                        // other columns here, and marked Private.
                        retValue = new Field(fieldName, typeof(Guid), false)
                        {
                            Security = FieldSecurity.Private
                        };
                        break;
                    case "CardholderUnusedCards":
                        // The last-used column holds DateTime values and is headed by the
                        // CredentialLastUsed string. A single UtcTimeToStringConverter, tied to
                        // the workspace and field name, serves both display and printing.
                        var dateTimeField = new Field(fieldName, typeof(DateTime), true, Sentinel.Resources.TLanguage.GetString((int)CommunNameID.CredentialLastUsed));
                        dateTimeField.DisplayValueConverter = dateTimeField.PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName);
                        retValue = dateTimeField;
                        break;
                    case DescriptionField:
                        retValue = new Field(fieldName, typeof(string), true, (int) Sentinel.Common.Enumerations.CommunStringID.CommunDescriptionString);
                        break;
                    case "ExternalSystemName":
                        // ExternalSystemName also passes the
                        // ExternalSystemImageAndNameDataTemplate data template name to its field.
                        retValue = new Field(fieldName, typeof(string), true, (int)Sentinel.Common.Enumerations.CommunStringID.CommunExternalSystemName, "ExternalSystemImageAndNameDataTemplate");
                        break;
                    case PinCodeField:
                        retValue = new Field(fieldName, typeof(string), true, (int) Sentinel.Common.Enumerations.CommunStringID.CommunPinCode);
                        break;
                    default:
                        retValue = base.GetField(fieldName);
                        break;
                }

                // Null means the name belongs to no field of this report, so nothing is inserted.
                if (retValue != null)
                {
                    this.InsertField(retValue);
                }
            }

            return retValue;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Applies the report filter to the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>False  return parameter when no result are expected.</returns>
        protected virtual bool ApplyFilter(CredentialPageQuery query)
        {
            // If Filter is not a CredentialStatusReportFilter, no criterion is applied and the
            // method still returns true, so the query runs unfiltered.
            var filter = Filter as CredentialStatusReportFilter;
            if (filter != null)
            {
                if (filter.UnusedCards != null)
                {
                    // Query the DB to gets a first set of credential entities matching the filters.
                    var unusedCredentialReportQuery = new UnusedCredentialReportQuery(true);

                    // An absolute criterion is flattened from its own dates; a relative one
                    // becomes a range built from its Quanta and TimeUnit.
                    if (filter.UnusedCards.IsAbsolute)
                    {
                        unusedCredentialReportQuery.TimeRange = FlattenTime(filter.UnusedCards);
                    }
                    else
                    {
                        unusedCredentialReportQuery.TimeRange = DateTimeCriteria.FlattenRelativeTimeRange(filter.UnusedCards.Quanta, filter.UnusedCards.TimeUnit);
                    }

                    // The query is started without a timeout argument. The result is cast to
                    // ReportQueryAsyncResult so that its wait handle, completion result and
                    // collected results can be read.
                    var unusedCredentialIndicationResult = (ReportQueryAsyncResult)Proxy.ReportManager.BeginReportQuery(unusedCredentialReportQuery);

                    // The wait lasts at most 120000 ms, that is 2 minutes. On timeout an error is
                    // reported and the report ends without running the main query.
                    if (unusedCredentialIndicationResult.AsyncWaitHandle.WaitOne(120000))
                    {
                        if (!unusedCredentialIndicationResult.CompletionResult.Successful)
                        {
                            // A NetworkError gets the network message and any other error gets the
                            // generic retrieval message, with the sub-results passed along.
                            // OnCompleted then ends the report, and false stops Execute from
                            // starting the entity query.
                            var queryErrorMessage = unusedCredentialIndicationResult.CompletionResult.Error == Sentinel.Common.Config.Enumerations.ReportError.NetworkError ? Sentinel.Resources.TLanguage.GetString((int)TaskStringID.TaskNetworkError) : Sentinel.Resources.TLanguage.GetString((int)Sentinel.Common.Enumerations.CommunStringID.CommunErrorRetrievingDataFromServer);
                            ThrowError(new ReportQueryError(Severity.Error, unusedCredentialIndicationResult.CompletionResult.Error, queryErrorMessage, unusedCredentialIndicationResult.CompletionResult.SubResults));
                            OnCompleted();
                            return false;
                        }

                        // Filter the result set regarding the report filters.
                        if (unusedCredentialIndicationResult.Results.Count > 0)
                        {
                            // filteredResults stays null until the first non-null data set, which
                            // seeds it; each later one intersects it. A credential is kept only if
                            // it appears in every non-null data set, so sets {A,B,C} then {B,C,D}
                            // leave {B,C}.
                            HashSet<Guid> filteredResults = default(HashSet<Guid>);
                            foreach (ReportQueryResultReceivedEventArgs eventArgs in unusedCredentialIndicationResult.Results)
                            {
                                var dataSet = eventArgs.Result;

                                if (dataSet != null)
                                {
                                    var guidList = new List<Guid>();
                                    foreach (DataTable dataTable in dataSet.Tables)
                                    {
                                        foreach (DataRow row in dataTable.Rows)
                                        {
                                            // Every row of every table is expected to carry a Guid
                                            // column that holds a Guid value.
                                            guidList.Add((Guid)row["Guid"]);
                                        }
                                    }

                                    // We need to add the Guid to the credentials.
                                    if (filteredResults == null)
                                    {
                                        filteredResults = new HashSet<Guid>();
                                        foreach (Guid guid in guidList)
                                        {
                                            filteredResults.Add(guid);
                                        }
                                    }
                                    else
                                    {
                                        // IntersectWith removes any GUID that is absent from this
                                        // data set.
                                        filteredResults.IntersectWith(guidList);
                                    }
                                }
                            }

                            // Add Guids into Credential query
                            if (filteredResults != null && filteredResults.Any())
                            {
                                // The surviving GUIDs become the page query's entity GUIDs, so
                                // only those credentials are fetched.
                                foreach (Guid guid in filteredResults)
                                {
                                    query.EntityGuids.Add(guid);
                                }
                            }
                            else
                            {
                                // Either no GUID survived or every data set was null. Nothing can
                                // match, so the report completes without running the page query.
                                OnCompleted();
                                return false;
                            }
                        }
                        else
                        {
                            // The unused-credential query returned no results, which also ends the
                            // report with no rows.
                            OnCompleted();
                            return false;
                        }
                    }
                    else
                    {
                        // On timeout the error uses the Error_TimeOut code and a message from the
                        // string resources, with no sub-results.
                        ThrowError(new ReportQueryError(Severity.Error, Sentinel.Common.Config.Enumerations.ReportError.Error_TimeOut, Sentinel.Resources.TLanguage.GetString(11638), null));
                        OnCompleted();
                        return false;
                    }
                }

                if (filter.Cardholders != null)
                {
                    // Included GUIDs are resolved and sorted into cardholders or cardholder
                    // groups. Anything else, including GUIDs that no longer resolve, is dropped.
                    var cardholderList = new List<Guid>();
                    var groupList = new List<Guid>();
                    foreach (var guid in filter.Cardholders.IncludedEntities)
                    {
                        var item = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                        if (item is IBOCardholder)
                        {
                            cardholderList.Add(guid);
                        }
                        else if (item is IBOCardholderGroup)
                        {
                            groupList.Add(guid);
                        }
                    }

                    // Each list is assigned only when non-empty, so an empty list leaves the
                    // query's own value untouched.
                    if (cardholderList.Count > 0)
                    {
                        query.Cardholders = cardholderList;
                    }

                    if (groupList.Count > 0)
                    {
                        query.CardholderGroups = groupList;
                    }
                }

                if (filter.Credential != null)
                {
                    // Both choices selected means no restriction, hence null; a single choice
                    // gives true or false; no choice leaves Assigned unchanged.
                    if (filter.Credential.ItemsList.Contains(SearchAssignments.Assigned) && filter.Credential.ItemsList.Contains(SearchAssignments.Unassigned))
                    {
                        query.Assigned = null;
                    }
                    else if (filter.Credential.ItemsList.Contains(SearchAssignments.Assigned))
                    {
                        query.Assigned = true;
                    }
                    else if (filter.Credential.ItemsList.Contains(SearchAssignments.Unassigned))
                    {
                        query.Assigned = false;
                    }
                }

                if (filter.CredentialData != null)
                {
                    // PIN credentials are matched by CredentialType alone, plates by a Plate
                    // pattern around the plate number, and other formats by query string and
                    // format ID.
                    if (filter.CredentialData.Builder.Definition == CardIdentifierBuilder.PinCardFormatDefinition)
                    {
                        query.CredentialType = 3;
                    }
                    else if (filter.CredentialData.Builder.Definition == CardIdentifierBuilder.PlateCardFormatDefinition)
                    {
                        FormatFieldValue plateNumberValue;
                        string queryValue = "Plate";
                        // For example, a plate value ABC123 under the localized license plate key
                        // gives Plate%ABC123%, and no value gives Plate%.
                        queryValue += filter.CredentialData.Builder.Values.TryGetValue(Sentinel.Resources.TLanguage.GetString((int)Sentinel.Common.Enumerations.CommunStringID.CommunLicensePlateString), out plateNumberValue) ? "%" + plateNumberValue + "%" : "%";
                        query.UniqueID.Add(queryValue);
                    }
                    else
                    {
                        query.UniqueID.Add(filter.CredentialData.QueryString);
                        query.FormatType.Add(filter.CredentialData.Builder.Definition.FormatID);
                    }
                }

                if (filter.CustomFields != null)
                {
                    // Custom field filter values are appended to any already on the query.
                    query.CustomFields.AddRange(filter.CustomFields.FilterValues);
                }
            }

            // Reaching this point means the page query should run.
            return true;
        }

        /// <summary>
        /// Creates the filter of the report.
        /// </summary>
        /// <returns>The filter of the report.</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new CredentialStatusReportFilter();
        }

        /// <summary>
        /// Creates the result of the report.
        /// </summary>
        /// <returns>The result of the report.</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new CredentialStatusReportResult();
        }

        /// <summary>
        /// Creates Report query.
        /// </summary>
        /// <returns>Report query.</returns>
        protected override IQuery CreateReportQuery()
        {
            // Every query asks for clearance inherited from the cardholder, credential validity
            // checks and revalidation on cardholder date changes. It is also capped at the
            // report's maximum result count.
            CredentialPageQuery query = new CredentialPageQuery()
            {
                MaxResultsCount = MaximumResultCount,
                ValidFlag =
                    ValidFlags.IncludeClearanceInheritedFromCardholder |
                    ValidFlags.CheckCredentialValidity | ValidFlags.RevalidateOnCardholderDateChange
            };
            CredentialStatusReportFilter filter = Filter as CredentialStatusReportFilter;
            if (filter != null && filter.Status != null)
            {
                // The status list is set here, at creation, rather than in ApplyFilter. The cast
                // requires ItemsList to be a List<AccessStatus>, and a null Status leaves
                // AccessStatus unset.
                query.AccessStatus = (List<AccessStatus>)filter.Status.ItemsList;
            }

            return query;
        }

        /// <summary>
        /// Puts the default fields into the report result.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Columns are inserted in this order: most with true, and the PIN code, dates,
            // description and external system columns with false.
            InsertField("CredentialName", true);
            InsertField("CredentialStatus", true);
            InsertField("CardholderStatus", true);
            InsertField("CardholderName", true);
            InsertField("CardholderFirstName", true);
            InsertField("CardholderLastName", true);
            // The picture column takes an extra true argument that no other column here uses.
            InsertField("CardholderPicture", true, true);
            InsertField("CredentialFormat", true);
            InsertField("CredentialCode", true);
            InsertField(PinCodeField, false);
            InsertField("CardholderEmail", true);
            InsertField("CardholderActivationDate", false);
            InsertField("CardholderExpirationDate", false);
            InsertField("CredentialActivationDate", false);
            InsertField("CredentialExpirationDate", false);
            InsertField(DescriptionField, false);
            InsertField("ExternalSystemGuid", false);
            InsertField("ExternalSystemName", false);

            // Custom fields come from credentials and cardholders only, not visitors.
            AddCorrespondingCustomFields(EntityType.Credential);
            AddCorrespondingCustomFields(EntityType.Cardholder);

            // The GUID columns use the one-argument overload and are placed after the custom
            // fields.
            InsertField("CardholderGuid");
            InsertField("CredentialGuid");
            InsertField("CredentialGuid2");

            // The default sort is by credential name in ascending order.
            Result.SortDescriptions.Add(
                new System.ComponentModel.SortDescription(
                    "CredentialName",
                    System.ComponentModel.ListSortDirection.Ascending));
        }
        #endregion

        #region Private method

        private void OnQuerying()
        {
            // Raising is skipped when there are no subscribers; SafeInvoke receives the handler
            // with this report as sender and empty event args.
            if (Querying != null)
            {
                SafeInvoke(Querying, new object[] { this, EventArgs.Empty });
            }
        }

        #endregion
    }

    /// <summary>
    /// Serialized class of the filter of the credential status report.
    /// </summary>
    [XmlRoot]
    public class CredentialStatusReportFilter : AccessStatusReportFilterBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets filter for cardholder entities.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [DefaultFilter]
        [ReportFilter(
            (int)CommunNameID.CardholderFilter, false, typeof(EntityFilter),
            EntityType.Visitor, EntityType.Cardholder, EntityType.CardholderGroup)]
        public virtual EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the credential card holder data criteria of the report.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(
            (int)CommunNameID.CredentialFilter,
            false,
            typeof(CredentialFilter))]
        public CredentialCriteria CredentialData { get; set; }

        /// <summary>
        /// Gets or sets filter for credential entities.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter((int) CommunNameID.CommunCustomFieldsFilter, false, typeof (CustomFieldFilter), EntityType.Credential)]
        public virtual CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Gets or sets the status criteria of the report.
        /// </summary>
        [XmlIgnore]
        [ReportFilter((int)CommunNameID.CredentialStatus, false, typeof(EnumerationFilter), typeof(AccessStatus), new[] { AccessStatus.Synchronized, AccessStatus.FailedToDownload, AccessStatus.NotSynchronized, AccessStatus.PendingDownload, AccessStatus.Downloading })]
        public override EnumCriteria<AccessStatus> Status
        {
            // The accessors only forward to the base Status. The override carries the enumeration
            // filter attributes listing the five statuses, and XmlIgnore keeps it out of XML
            // serialization.
            get => base.Status;

            set => base.Status = value;
        }

        /// <summary>
        /// Gets or sets credential card holder assignment state.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter((int)CommunNameID.CommunAssignedFilter, false, typeof(EnumerationFilter), 4, typeof(SearchAssignments), new[] { SearchAssignments.Assigned, SearchAssignments.Unassigned })]
        public virtual EnumCriteria<SearchAssignments> Credential { get; set; }

        /// <summary>
        /// Gets or sets the datetime criteria for the last usage of the credential.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter((int)CommunNameID.CredentialLastUsed, false, typeof(DateTimeFilter), 3)]
        public DateTimeCriteria UnusedCards { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialStatusReportFilter"/> class.
        /// </summary>
        public CredentialStatusReportFilter()
        {
            Status = null;
            // Cardholders starts as an empty criteria and every other criterion as null.
            // ApplyFilter skips each null one, so a new filter restricts nothing but still walks
            // an empty cardholder list.
            Cardholders = new EntityCriteria();
            CustomFields = null;
            CredentialData = null;
            Credential = null;
            UnusedCards = null;
        }
        #endregion
    }
}
