/*
 * Runs the visitor activity report: Execute resolves the single visitor chosen in the filter,
 * stores it on the result and turns the filter's time range, events and access point groups into a
 * cardholder report query built by CreateReportQuery, then starts that query and keeps its cookie.
 * If the visitor cannot be resolved, the report completes at once and no query is started.
 * GetField creates the extra columns on first request and registers them, and InsertDefaultFields
 * sets the starting column set and the default newest-first sort.
 */
using System;
using System.Collections.ObjectModel;
using Lantedor.AccessControl.Credentials;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.Collections;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.DSProxy.Workflows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Resources;
using Lantedor.Synergis.Windows.Data.Fields;


namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// A report that shows all of the events at access control portal associated with a given visitor.
    /// </summary>
    [ReportAttribute("{66BFFC9A-0780-444f-ABBA-75498D879A9C}", 1029, "{789E8929-5211-47bc-B834-2F27513D332C}", (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)435, (Lantedor.AccessControl.Resources.Images.LargeImage)17, 3885, 7041, TechnologyType.Synergis)]
    [ExportFullReportAttribute(true)]
    [DrillDown(EntityType.Visitor)]
    [PrivilegeSecurity("{483F3BF3-76CC-43b1-B0F8-0AFA84DF8560}")]
    [Synergis.Common.Config.Enumerations.FeatureAvailability("F0480462-076C-4C68-82FC-238DA393E868")]
    public class VisitorActivityReport : AccessControlReport
    {
        /// <summary>
        /// Create the report query to launch request based on the filter
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            // Both casts rely on CreateReportFilter and CreateReportResult below producing these
            // exact types.
            var filter = Filter as VisitorActivityReportFilter;
            var result = Result as VisitorActivityReportResult;

            var reportQuery = ReportQuery as CardholderReportQuery;
            IVisitorInfo visitor = null;

            //The filter here is reset each time an action is selected in the assistant, so we need to use it because that's 
            //what is questioned by the user.
            if (filter.Visitor != null)
            {
                // Only the first included entity is used, so the report covers one visitor even if
                // more are selected; the secure lookup is tried first.
                visitor = GetSecureEntity<IBOVisitor>(filter.Visitor.IncludedEntities[0]);
            }

            if (visitor == null)
            {
                // Fallback lookup through the visitor manager, tried only when the secure lookup
                // gave nothing; each part of the chain is null-checked so a missing manager simply
                // leaves the visitor null.
                if (Proxy != null && Proxy.VisitorManager != null && filter.Visitor != null)
                {
                    visitor = Proxy.VisitorManager.GetVisitor(filter.Visitor.IncludedEntities[0]);
                }

                //If the visitor is still null, it means there's a strong chance that his rights were revoked.
                if (visitor == null)
                {
                    // The report is completed with an empty result instead of sending a query for
                    // a visitor that cannot be read.
                    OnCompleted();
                    return;
                }
            }

            // The result keeps the visitor so that merging can fill the guest columns and visitor
            // custom fields for every returned row.
            result.Visitor = visitor;

            if (filter.EventTime != null)
            {
                // No time range is set when the filter has no event time, so the query is not
                // limited in time.
                reportQuery.TimeRange = FlattenTime(filter.EventTime);
            }

            if (visitor.IsArchived)
            {
                // An archived visitor is queried by its cardholder id rather than its Guid.
                var archiveVisitor = (ArchivedVisitor)visitor;
                reportQuery.AddEntityToQuery(archiveVisitor.CardholderId, EntityType.Visitor);
            }
            else
            {
                reportQuery.AddEntityToQuery(visitor.Guid, EntityType.Visitor);
            }

            if (filter.Events != null)
            {
                // Events selected in the filter replace the query's event list as a new
                // collection.
                reportQuery.Events = new Collection<EventTypeData>(filter.Events.Values);
            }
            else
            {
                // With no event filter, every event reported for the Cardholder entity type is
                // added, not just those for the Visitor type.
                foreach (var tuple in EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.Cardholder))
                {
                    reportQuery.Events.Add(tuple);
                }
            }

            if (filter.AccessPointGroups != null)
            {
                if (filter.AccessPointGroups.RequiresExpansion)
                {
                    // Expansion passes both the included and excluded entities to the query so the
                    // group selection is resolved there, not entity by entity here.
                    reportQuery.SetExpansion(filter.AccessPointGroups.IncludedEntities, filter.AccessPointGroups.ExcludedEntities);
                }
                else
                {
                    foreach (var guid in filter.AccessPointGroups.IncludedEntities)
                    {
                        // Each included Guid is looked up as an access point group; the filter
                        // config also offers doors and elevators.
                        var entity = Proxy.EntityManager.
                            GetEntity<IBOAccessPointGroup>(guid);

                        if (entity != null)
                        {
                            // Entities that do not resolve are skipped, and the resolved entity's
                            // own type is sent with its Guid.
                            reportQuery.AddEntityToQuery(guid, entity.Type);
                        }

                    }
                }
            }

            // The cookie returned here identifies the running query to the rest of the report.
            Cookie = Proxy.ReportManager.BeginReportQuery(reportQuery, Timeout);
        }

        /// <summary>
        /// Creates the associated query for this report.
        /// </summary>
        /// <returns>An instance of a <see cref="IReportQuery"/> adecuate for this report.</returns>
        protected override IQuery CreateReportQuery()
        {
            // The query lists accessible points, and whether device time zones are used comes from
            // the current user's setting.
            var query = new CardholderReportQuery(CardholderReportQuery.CardholderReportQueryType.AccessiblePoints, Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones);
            query.MaxResultsCount = MaximumResultCount;
            return query;
        }

        /// <summary>
        /// Gets an instance of a given field by the field name.
        /// </summary>
        /// <param name="fieldName">The name of the desired field.</param>
        /// <returns>
        /// A <see cref="IField"/> object.
        /// </returns>
        public override IField GetField(string fieldName)
        {
            // A field already registered is returned through the base class; otherwise it is built
            // here, registered with InsertField, and later calls take the first path.
            IField field = null;

            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    case ExtendedDataColumnNames.AccessPointGroupName:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(string), true, 2004);
                        break;
                    case ExtendedDataColumnNames.AccessPointName:
                        field = new Windows.Data.Fields.Field(fieldName, typeof(string), true, 2005);
                        break;
                    case ExtendedDataColumnNames.CardholderName:
                    case ExtendedDataColumnNames.CardholderEmail:
                        // Cardholder name and email get no field here, so the method returns null
                        // for them and registers nothing.
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                // Only a built field is registered, so a null from the base class leaves the field
                // set unchanged.
                if (field != null)
                {
                    InsertField(field);
                }
            }

            return field;
        }

        /// <summary>
        /// Instantiate a new report filter.
        /// </summary>
        /// <returns>A new instance of a report filter.</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new VisitorActivityReportFilter();
        }

        /// <summary>
        /// Instantiates a new report result.
        /// </summary>
        /// <returns>A new instance of a report result.</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new VisitorActivityReportResult();
        }

        /// <summary>
        /// Insert the default fields to load at startup.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Fields passed true or false come first; the custom fields for visitors and
            // credentials follow, then the Guid fields, which are inserted without that flag.
            InsertField(ExtendedDataColumnNames.EventName, true);
            InsertField(ExtendedDataColumnNames.CardholderFirstName, true);
            InsertField(ExtendedDataColumnNames.CardholderLastName, true);
            InsertField(ExtendedDataColumnNames.AccessPointGroupName, true);
            InsertField(ExtendedDataColumnNames.AccessPointName, true);
            InsertField(SynergisDataColumn.EventTimestamp, true);
            InsertField(Picture.PictureStoragePicture.CardholderPictureField, true, true);
            InsertField(ExtendedDataColumnNames.UnitName, false);
            InsertField(ExtendedDataColumnNames.UnitModel, false);
            InsertField(ExtendedDataColumnNames.UnitIpAddress, false);
            InsertField(ExtendedDataColumnNames.UnitTimeZoneName, false);
            InsertField(ExtendedDataColumnNames.DeviceName, false);
            InsertField(ExtendedDataColumnNames.CredentialFormat, false);
            InsertField(ExtendedDataColumnNames.CredentialCode, false);
            InsertField(ExtendedDataColumnNames.CardholderName, false);
            InsertField(ExtendedDataColumnNames.CredentialName, false);
            InsertField(ExtendedDataColumnNames.CredentialName2, false);
            InsertField(ExtendedDataColumnNames.CardholderEmail, false);
            InsertField(ExtendedDataColumnNames.OfflinePeriodType, false);
            AddCorrespondingCustomFields(EntityType.Visitor);
            AddCorrespondingCustomFields(EntityType.Credential);

            InsertField(ExtendedDataColumnNames.CardholderGuid);
            InsertField(ExtendedDataColumnNames.CredentialGuid);
            InsertField(ExtendedDataColumnNames.CredentialGuid2);
            InsertField(ExtendedDataColumnNames.AccessPointGuid);
            InsertField(ExtendedDataColumnNames.AccessPointGroupGuid);
            InsertField(ExtendedDataColumnNames.UnitGuid);

            // Rows are sorted by event timestamp, newest first.
            Result.SortDescriptions.Add(new System.ComponentModel.SortDescription(SynergisDataColumn.EventTimestamp, System.ComponentModel.ListSortDirection.Descending));
        }
    }
}
