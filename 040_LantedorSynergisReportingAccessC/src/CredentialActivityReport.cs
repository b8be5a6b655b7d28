/*
 * Builds and starts the credential activity report. Execute lets the base class prepare first. It
 * then copies each non-null criterion of CredentialActivityReportFilter into a
 * CredentialReportQuery and starts that query through the report manager. CreateReportQuery,
 * CreateReportFilter and CreateReportResult are the factory hooks for the query, filter and result
 * objects. GetField creates the two access point columns on demand and stores each created field
 * in the report, and InsertDefaultFields sets the initial columns and newest-first sorting. The
 * filter starts CustomFields, AccessPointGroups and CredentialData as null and Credentials as an
 * empty criteria, so an unset criterion adds no condition.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Sentinel.Common.DataSet.ReportQuery;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AccessControl.Filters;
    using Lantedor.Synergis.Windows.Data.Fields;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.AccessControl.DataModel;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Reporting.AccessControl.Filters;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Credential activity report.
    /// </summary>
    [Report("{00200714-9E1A-4cf2-BF56-74455A53047B}",
        (int)CommunReportID.CredentialActivityReport,
        "{789E8929-5211-47bc-B834-2F27513D332C}",
        Images.SmallImage.CredentialActivityReport,
        Lantedor.AccessControl.Resources.Images.LargeImage.CredentialActivityReport,
        (int)DescriptionID.CredentialActivityReportDescription,
        (int)NameID.CredentialActivityReportName,
        TechnologyType.Synergis
        )]
    [PrivilegeSecurity("{EF9822D8-C7E6-465e-BB3D-D5F730BEBD71}")]
    [ExportFullReport(true)]
    [DrillDown(EntityType.Credential)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public class CredentialActivityReport : ActivityReportBase
    {
        /// <summary>
        /// Execute the Report.
        /// </summary>
        public override void Execute()
        {
            // The base Execute runs before any criterion is copied, so the query is filled in only
            // after the base has done its work.
            base.Execute();

            var filter = Filter as CredentialActivityReportFilter;
            var reportQuery = ReportQuery as CredentialReportQuery;

            if (filter.Events != null)
            {
                // A chosen event set replaces the query's event collection with a new collection
                // of the selected event types, dropping anything already in it.
                reportQuery.Events = new System.Collections.ObjectModel.Collection<EventTypeData>(filter.Events.Values);
            }
            else // When no filter is specified, all events associated with the credential entity are reported.
            {
                // Here the provider's event types are added one by one to the query's existing
                // Events collection rather than replacing it.
                foreach (var eventTypeData in EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.Credential))
                {
                    reportQuery.Events.Add(eventTypeData);
                }
            }

            if (filter.EventTime != null)
            {
                // The event time criterion is flattened into a single time range; without it
                // TimeRange keeps whatever value the query already has.
                reportQuery.TimeRange = FlattenTime(filter.EventTime);
            }

            // Passing credentials
            if (filter.Credentials != null)
            {
                foreach (var selectedCredentialGuid in filter.Credentials.IncludedEntities)
                {
                    // Each included credential GUID becomes an entity condition of type
                    // Credential; the criterion's excluded entities are not read here.
                    reportQuery.AddEntityToQuery(selectedCredentialGuid, EntityType.Credential);
                }
            }
            if (filter.CustomFields != null)
            {
                reportQuery.CustomFields.AddRange(filter.CustomFields.FilterValues);
            }
            if (filter.AccessPointGroups != null)
            {
                // When the group selection needs expansion, the included and excluded GUIDs are
                // handed to the query as they are; otherwise each included group is resolved one
                // by one below.
                if (filter.AccessPointGroups.RequiresExpansion)
                {
                    reportQuery.SetExpansion(filter.AccessPointGroups.IncludedEntities, filter.AccessPointGroups.ExcludedEntities);
                }
                else
                {
                    foreach (var selectedAccessPointGroup in filter.AccessPointGroups.IncludedEntities)
                    {
                        // A GUID that does not resolve to an access point group gives null and is
                        // skipped; a resolved group is added with its own entity type rather than
                        // a fixed one.
                        var entity = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(selectedAccessPointGroup);
                        if (entity != null)
                        {
                            reportQuery.AddEntityToQuery(selectedAccessPointGroup, entity.Type);
                        }
                    }
                }
            }
            // Passing credential
            if (filter.CredentialData != null)
            {
                // The credential criterion is matched in three ways: PIN credentials by the
                // Keypad% pattern alone, plates by a pattern built around the plate number, and
                // every other format by its query string plus its format ID.
                if (filter.CredentialData.Builder.Definition == Sentinel.Credentials.CardIdentifierBuilder.PinCardFormatDefinition)
                {
                    reportQuery.CredentialUniqueID.Add("Keypad%");
                }
                else if (filter.CredentialData.Builder.Definition == Sentinel.Credentials.CardIdentifierBuilder.PlateCardFormatDefinition)
                {
                    Sentinel.Credentials.FormatFieldValue plateNumberValue;
                    string queryValue = "Plate";
                    // The plate number is looked up under the localized license plate label. For
                    // example, a value ABC123 gives Plate%ABC123%, and a missing value gives
                    // Plate%.
                    queryValue += filter.CredentialData.Builder.Values.TryGetValue(Sentinel.Resources.TLanguage.GetString((int)Sentinel.Common.Enumerations.CommunStringID.CommunLicensePlateString), out plateNumberValue) ? "%" + plateNumberValue + "%" : "%";
                    reportQuery.CredentialUniqueID.Add(queryValue);
                }
                else
                {
                    reportQuery.CredentialUniqueID.Add(filter.CredentialData.QueryString);
                    reportQuery.CredentialFormatType.Add(filter.CredentialData.Builder.Definition.FormatID);
                }
            }

            // This runs last so every criterion is on the query before it starts. Cookie keeps the
            // value BeginReportQuery returns, and the report's Timeout is passed along with the
            // query.
            Cookie = Proxy.ReportManager.BeginReportQuery(reportQuery, Timeout);
        }

        /// <summary>
        /// Creates Report query.
        /// </summary>
        /// <returns>Report query.</returns>
        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as CredentialActivityReportFilter;
            // The constructor flag is true only when the current user queries using device time
            // zones and the filter has an absolute event time. A null filter, or a missing or
            // relative time, gives false. MaxResultsCount caps the query at the report's maximum.
            return new CredentialReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute)
            {
                MaxResultsCount = MaximumResultCount
            };
        }

        /// <summary>
        /// Gets field using its name. This function is used by import/export report. Returns null if the field is not a field of the report.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Field using its name.</returns>
        public override IField GetField(string fieldName)
        {
            IField retValue;
            // A field already in the report comes from the base lookup; a new field is built only
            // on the first request for that name.
            if (this.ContainsField(fieldName))
            {
                retValue = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    // The two access point columns get string fields headed by their localized
                    // names; any other name is left to the base.
                    case "AccessPointGroupName":
                        retValue = new Field(fieldName, typeof(string), true, (int)Sentinel.Common.Enumerations.CommunStringID.CommunAccessPointGroupString);
                        break;
                    case "AccessPointName":
                        retValue = new Field(fieldName, typeof(string), true, (int)Sentinel.Common.Enumerations.CommunStringID.CommunAccessPointString);
                        break;
                    default:
                        retValue = base.GetField(fieldName);
                        break;
                }

                // A null field means the name is not a field of the report. A non-null one is
                // inserted, so the next call for that name takes the ContainsField path.
                if (retValue != null)
                {
                    this.InsertField(retValue);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Creates the filter of the report.
        /// </summary>
        /// <returns>The filter of the report.</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new CredentialActivityReportFilter();
        }

        /// <summary>
        /// Creates the result of the report.
        /// </summary>
        /// <returns>The result of the report.</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new CredentialActivityReportResult();
        }

        /// <summary>
        /// Puts the default fields into the report result.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // inserting field in certain place to follow the order in other activity report
            this.InsertField("EventName", true);
            this.InsertField("CredentialName", true);
            this.InsertField("AccessPointGroupName", true);
            this.InsertField("AccessPointName", true);
            this.InsertField("CardholderFirstName", true);
            this.InsertField("CardholderLastName", true);
            this.InsertField("CardholderPicture", true);

            // The base defaults run after this report's own columns, so those columns come first.
            // Then UnitTypeName is removed and UnitModel is inserted with a false flag, unlike the
            // columns above.
            base.InsertDefaultFields();
            this.RemoveField("UnitTypeName");
            this.InsertField("UnitModel", false);

            // Custom fields are added for credentials, cardholders and visitors.
            this.AddCorrespondingCustomFields(EntityType.Credential);
            this.AddCorrespondingCustomFields(EntityType.Cardholder);
            this.AddCorrespondingCustomFields(EntityType.Visitor);

            // Rows sort by EventTimestamp descending, so the newest event comes first.
            Result.SortDescriptions.Add(
                new System.ComponentModel.SortDescription(
                    "EventTimestamp",
                    System.ComponentModel.ListSortDirection.Descending));
        }
    }

    /// <summary>
    /// Serialized class of the filter of the credential activity report.
    /// </summary>
    [XmlRoot]
    public class CredentialActivityReportFilter : ActivityReportFilterBase
    {
        /// <summary>
        /// Gets or sets the credential criteria of the report.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [DefaultFilter]
        [ReportFilter(
            (int)CommunNameID.CredentialEntitiesFilter,
            false,
            typeof(EntityFilter),
            EntityType.Credential)]
        public EntityCriteria Credentials { get; set; }

        /// <summary>
        /// Gets or sets the custom fields criteria of the report.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(
           (int)CommunNameID.CommunCustomFieldsFilter,
           false,
           typeof(CustomFieldFilter),
           EntityType.Credential)]
        public CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Gets or sets the event type criteria of the report.
        /// </summary>
        [XmlIgnore]
        [ReportFilter(
            (int)CommunNameID.CommunEventFilter,
            false,
            typeof(EventFilter),
            true,
            EntityType.Credential)]
        public override EventTypeCriteria Events
        {
            // The accessors only forward to the base property; the override adds this report's
            // filter attributes, and XmlIgnore keeps it out of XML serialization.
            get => base.Events;
            set => base.Events = value;
        }

        /// <summary>
        /// Gets or sets the Access Point Group criteria of the report.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(
            (int)DashboardNameID.AccessPointGroupsFilter,
            false,
            typeof(EntityFilter),
            EntityType.Door,
            EntityType.Elevator,
            EntityType.Turnstile,
            EntityFilter.Flags.DisableSetMode,
            WarningMode.None)]
        public EntityCriteria AccessPointGroups { get; set; }

        /// <summary>
        /// Gets or sets the credential data criteria of the report.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(
            (int)CommunNameID.CredentialFilter,
            false,
            typeof(CredentialFilter))]
        public CredentialCriteria CredentialData { get; set; }

        /// <summary>
        /// Initialize a new instance of <see cref="CredentialActivityReportFilter"/> class.
        /// </summary>
        public CredentialActivityReportFilter()
        {
            CustomFields = null;
            // Credentials starts as an empty criteria, so unless it is replaced with null, Execute
            // walks its included list even when that list is empty. The other three start null and
            // add no condition until set.
            Credentials = new EntityCriteria();
            AccessPointGroups = null;
            CredentialData = null;
        }
    }
}
