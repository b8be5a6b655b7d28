/*
 * Builds and starts the cardholder activity report query. CreateReportQuery makes a query over
 * cardholders and visitors. Execute then copies each section of the CardholderActivityReportFilter
 * into it (event types, time range, cardholders or groups, custom fields, credentials and access
 * point groups) and starts it through the report manager, keeping the returned cookie. GetField
 * supplies the columns specific to this report, and InsertDefaultFields picks the initial columns.
 * Execute relies on the filter and query being the types that CreateReportFilter and
 * CreateReportQuery return.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.ReportQuery;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Windows.Data.Fields;
    using Lantedor.Synergis.Reporting;

    /// <summary>
    /// Specialized class for the access control report.
    /// </summary>
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("{565B1D24-6D68-4866-A32E-A9D3834C215E}")]
    [DrillDown(EntityType.Cardholder)]
    [ExportFullReport(true)]
    [Report("{4543A78C-9312-4b7b-9B08-698CDE1AB165}", 740, "{789E8929-5211-47bc-B834-2F27513D332C}", Sentinel.Common.Enumerations.Images.SmallImage.CardholderActivityReport, global::Lantedor.AccessControl.Resources.Images.LargeImage.CardholderActivityReport, 3890, 7040, (global::Lantedor.TechnologyType)2)]
    public class CardholderActivityReport : ActivityReportBase
    {
        /// <summary>
        /// The base Execute runs before the query is filled in, and the query is started only at
        /// the end, after every filter section has been applied.
        /// </summary>
        public override void Execute()
        {
            // execute the base class's method
            base.Execute();

            var reportFilter = this.Filter as CardholderActivityReportFilter;
            var reportQuery = this.ReportQuery as CardholderReportQuery;

            // prefetch the events
            if (reportFilter.Events != null)
            {
                // A selected event list replaces the query's events outright; with no selection,
                // every event type the proxy reports for cardholders is appended instead.
                reportQuery.Events = new System.Collections.ObjectModel.Collection<EventTypeData>(reportFilter.Events.Values);
            }
            else
            {
                foreach (var entityReportedEvent in EntityEventsProvider.GetEntityReportedEvents(this.Proxy, EntityType.Cardholder))
                {
                    reportQuery.Events.Add(entityReportedEvent);
                }
            }

            // set the time filters
            if (reportFilter.EventTime != null)
            {
                // FlattenTime turns the filter's time criteria into the query's single time range;
                // with no time filter, the range is left as the query was created.
                reportQuery.TimeRange = this.FlattenTime(reportFilter.EventTime);
            }

            // find all 'cardholders' entities to query
            if (reportFilter.Cardholders != null)
            {
                // for each individual entity Guid
                foreach (var entityGuid in reportFilter.Cardholders.IncludedEntities)
                {
                    // Reaching the all-cardholders marker leaves the loop, so entities listed
                    // before it are added and those after it are not.
                    if (entityGuid == Guids.AllCardholders)
                        break;

                    // The type comes from the resolved entity, so both cardholders and cardholder
                    // groups, the two types the filter offers, are added with their own type;
                    // guids that do not resolve are skipped.
                    var cardholderGromService = this.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (cardholderGromService != null)
                    {
                        reportQuery.AddEntityToQuery(entityGuid, cardholderGromService.Type);
                    }
                }
            }

            // set the custom field conditions
            if (reportFilter.CustomFields != null)
            {
                reportQuery.CustomFields.AddRange(reportFilter.CustomFields.FilterValues);
            }

            // find all 'credentials' entities to query
            if (reportFilter.Credentials != null)
            {
                // for each individual entity Guid
                foreach (var entityGuid in reportFilter.Credentials.IncludedEntities)
                {
                    // Credentials are added without a lookup and always with the Credential type.
                    reportQuery.AddEntityToQuery(entityGuid, EntityType.Credential);
                }
            }

            // find all 'access control groups' entities to query
            if (reportFilter.AccessPointGroups != null)
            {
                // there is no need to query if the resources results in "all".
                if (reportFilter.AccessPointGroups.RequiresExpansion)
                {
                    // = if the included resources was "all", we need to use the guid all!...
                    reportQuery.SetExpansion(reportFilter.AccessPointGroups.IncludedEntities, reportFilter.AccessPointGroups.ExcludedEntities);
                }
                else
                {
                    // for each individual entity Guid
                    foreach (var entityGuid in reportFilter.AccessPointGroups.IncludedEntities)
                    {
                        // Without expansion, each group is resolved and added with its own type,
                        // and guids that do not resolve are dropped.
                        var acsGromService = this.Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(entityGuid);
                        if (acsGromService != null)
                        {
                            reportQuery.AddEntityToQuery(entityGuid, acsGromService.Type);
                        }
                    }
                }
            }

            // if nothing is in the queried - enable by default
            if (reportFilter.AccessPointGroups == null && reportFilter.Credentials == null && reportFilter.Cardholders == null)
            {
                // Custom fields are not part of this check, so a filter with only custom field
                // conditions still expands over everything. Because the filter's constructor sets
                // Cardholders to an empty criteria, this default applies only once Cardholders has
                // been set to null.
                var all = new List<Guid> { Guids.SystemConfiguration }; // query ALL resources
                var none = new List<Guid>(); // exclude NONE of the resources
                reportQuery.SetExpansion(all, none);
            }

            this.Cookie = this.Proxy.ReportManager.BeginReportQuery(reportQuery, this.Timeout);
        }

        protected override IQuery CreateReportQuery()
        {
            var filter = this.Filter as CardholderActivityReportFilter;
            // Device time zones are used only when the current user asks for them and the event
            // time is absolute; a null filter, a null event time or a relative time all make the
            // pattern false.
            var convertUsingDeviceTimeZone = this.Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter?.EventTime is { IsAbsolute: true };
            var query = new CardholderReportQuery(CardholderReportQuery.CardholderReportQueryType.CardholderAndVisitor, convertUsingDeviceTimeZone);

            // set max result
            query.MaxResultsCount = this.MaximumResultCount;

            return query;
        }

        /// <summary>
        /// A field already present comes from the base. Otherwise the three names specific to this
        /// report are built here and any other name goes to the base. Any non-null result is
        /// inserted, so the next call for the same name takes the first branch.
        /// </summary>
        public override IField GetField(string fieldName)
        {
            IField field;
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    case "AccessPointGroupName":
                        field = new Field(fieldName, typeof(string), true, 2004);
                        break;
                    case "AccessPointName":
                        field = new Field(fieldName, typeof(string), true, 2005);
                        break;
                    case "LicensePlateMatch":
                        field = BuildField(this.Workspace, "LicensePlateMatch");
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }
                if (field != null)
                {
                    InsertField(field);
                }
            }
            return field;
        }

        protected override ReportFilterBase CreateReportFilter()
        {
            return new CardholderActivityReportFilter();
        }

        protected override ReportResultBase CreateReportResult()
        {
            return new CardholderActivityReportResult();
        }

        protected override void InsertDefaultFields()
        {
            // This report's own columns are inserted before the base defaults. UnitTypeName is
            // removed after the base call, so the removal applies to whatever the base inserted,
            // and the cardholder and credential custom fields come last.
            InsertField("EventName", true);

            InsertField("CardholderFirstName" /* Must be name 'CardholderFirstName', not 'FirstName' because merging requires unique field names */, true);
            InsertField("CardholderLastName" /* Must be name 'CardholderLastName', not 'LastName' because merging requires unique field names */, true);
            InsertField("CardholderPicture", true, true);

            InsertField("AccessPointGroupName", true);
            InsertField("AccessPointName", true);
            InsertField("CredentialName", true);
            InsertField("CredentialName2", true);
            InsertField("LicensePlateMatch", false);

            base.InsertDefaultFields();
            RemoveField("UnitTypeName"); // don't show the unit type name on this report.
            InsertField("UnitModel", false); // add unit model to the default.

            this.AddCorrespondingCustomFields(EntityType.Cardholder);
            this.AddCorrespondingCustomFields(EntityType.Credential);

            //sorting by event time
            this.Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Descending));
        }
    }
}
