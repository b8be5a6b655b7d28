/*
 * Builds and starts the area activity report. Execute copies the AreaActivityReportFilter criteria
 * into the AreaReportQuery that CreateReportQuery produces, then hands that query to the report
 * manager as an asynchronous query and keeps the returned cookie. InsertDefaultFields checks the
 * administrator's license to decide whether security clearance is available, and GetField reads
 * that decision when it builds the SecurityClearance field, so the defaults must be inserted
 * before that field is first requested. GetField also replaces the inherited definitions of the
 * access point group and access point name columns and inserts every field it builds.
 * AreaActivityReportResult shapes the rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Windows.Data.Fields;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;
using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Implements the Area activity report
    /// </summary>
    [Report("{A1431BD9-828F-455d-8393-C73C641B86CB}", 735, "{789E8929-5211-47bc-B834-2F27513D332C}", SmallImage.AreaActivity, LargeImage.AreaActivity, 3900, 7038, TechnologyType.Synergis)]
    [DrillDown(EntityType.OrgEntry)]
    [ExportFullReport(true)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("{7062D6C4-2A6E-45bd-A457-EF2658ACB299}")]
    public class AreaActivityReport : AccessPointGroupActivityReport
    {
        #region Public Properties
        /// <summary>
        /// Get if the security clearance field is available
        /// </summary>
        public bool IsSecurityClearanceAvailable { get; private set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// implements IReport.Execute
        /// </summary>
        public override void Execute()
        {
            // The base execution runs first. The casts below assume that Filter and ReportQuery
            // are the area-specific objects this class returns from CreateReportFilter and
            // CreateReportQuery.
            base.Execute();

            AreaActivityReportFilter filter = Filter as AreaActivityReportFilter;

            //Set specific reporting request for area event types
            AreaReportQuery areaQuery = ReportQuery as AreaReportQuery;

            if (filter.Events != null)
            {
                // An explicit event selection replaces the query's event list with a new
                // collection built from the selected event types.
                areaQuery.Events = new Collection<EventTypeData>(filter.Events.Values);
            }
            else
            {
                // With no event selection, every event type the system reports for areas
                // (OrgEntry) is appended to the query's existing event list instead.
                var entityReportedEvents = EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.OrgEntry);
                foreach (EventTypeData eventData in entityReportedEvents)
                {
                    areaQuery.Events.Add(eventData);
                }
            }
            
            if (filter.EventTime != null)
            {
                // The event time criteria are flattened into the query's time range. Without them,
                // no range is set here.
                areaQuery.TimeRange = FlattenTime(filter.EventTime);
            }

            if (filter.Areas != null)
            {
                // When the criteria need expansion, the included and excluded entities are passed
                // to the query to expand. Otherwise only the included GUIDs are added, one by one.
                // Each is resolved as an area so its type can be passed along, and any GUID the
                // entity manager cannot resolve is skipped.
                if (filter.Areas.RequiresExpansion)
                {
                    areaQuery.SetExpansion(filter.Areas.IncludedEntities, filter.Areas.ExcludedEntities);
                }
                else
                {
                    foreach (var guid in filter.Areas.IncludedEntities)
                    {
                        var entity = Proxy.EntityManager.GetEntity<IBOArea>(guid);
                        if (entity != null)
                        { areaQuery.AddEntityToQuery(guid, entity.Type); }
                    }
                }
            }

            if (filter.CustomFields != null)
            {
                areaQuery.CustomFields.AddRange(filter.CustomFields.FilterValues);
            }

            // The filter constructor sets Cardholders to null, so this block runs only once
            // cardholder criteria have been set. Entities are resolved as generic entities, so
            // each GUID is added with whatever type the entity has.
            if (filter.Cardholders != null)
            {
                foreach (var guid in filter.Cardholders.IncludedEntities)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity != null)
                    { areaQuery.AddEntityToQuery(guid, entity.Type); }
                }
            }

            // Execute an asynchronous query in the report manager
            Cookie = Proxy.ReportManager.BeginReportQuery(areaQuery, Timeout);
        }

        protected override IQuery CreateReportQuery()
        {
            AreaActivityReportFilter filter = Filter as AreaActivityReportFilter;
            // The flag is true only when the current user queries using device time zones, the
            // event time filter exists, and that filter is absolute. A relative range or a missing
            // filter gives false.
            var query = new AreaReportQuery(this.Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute);

            // Fixed the result size value
            query.MaxResultsCount = this.MaximumResultCount;
            return query;
        }

        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;

            // A field that was already inserted comes back from the base lookup, so the cases
            // below apply only on the first request. Each new field is inserted, which sends later
            // calls down this path.
            if (ContainsField(fieldName))
                field = base.GetField(fieldName);
            else
            {
                // Override some the access point activity report fields
                switch (fieldName)
                {
                    case "AccessPointGroupName":
                        field = new Field(fieldName, typeof(string), true, 1896);
                        break;
                    case "AccessPointName":
                        field = new Field(fieldName, typeof(string), true, 916);
                        break;
                    case "SecurityClearance":
                        // Default visibility follows IsSecurityClearanceAvailable, which only
                        // InsertDefaultFields sets. A request made before that builds the field
                        // hidden, because the property is still false.
                        field = new Field(fieldName, typeof(int),
                                                         IsSecurityClearanceAvailable, // if we can read the threat level, show this field by default
                                                         9015);
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                if (field != null)
                {
                    this.InsertField(field);
                }
            }
            return field;
        }

        /// <summary>
        /// IReport.CreateFilterInterface
        /// </summary>
        /// <returns></returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new AreaActivityReportFilter();
        }

        /// <summary>
        /// IReport.CreateReportResult
        /// </summary>
        /// <returns></returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new AreaActivityReportResult();
        }

        /// <summary>
        /// IReport.InsertDefaultFields
        /// </summary>
        protected override void InsertDefaultFields()
        {
            base.InsertDefaultFields();
            RemoveField("UnitTypeName"); // Door Model is applicable to an access point and not access point group
            InsertField("UnitModel", false);
            // Only an administrator whose system configuration and license both resolve can set
            // IsSecurityClearanceAvailable, and it takes the license's ThreatLevel value. For
            // every other user it keeps its default of false, so the SecurityClearance column is
            // not inserted.
            if (Proxy.IsAdministrator)
            {
                var systemConfig = Proxy.EntityManager.GetEntity<IBOSystemConfiguration>(Lantedor.Synergis.Common.Guids.SystemConfiguration);
                if (systemConfig != null)
                {
                    var license = systemConfig.License;
                    if (license != null)
                    {
                        IsSecurityClearanceAvailable = license.ThreatLevel; // if we can read the threat level, show this field by default
                    }
                }
            }

            if (IsSecurityClearanceAvailable)
            {
                InsertField("SecurityClearance", true);
            }

            // Custom field columns are added for areas, cardholders, credentials and cardholder
            // groups.
            AddCorrespondingCustomFields(EntityType.OrgEntry); // area CustomFields
            AddCorrespondingCustomFields(EntityType.Holder); // Cardholder CustomFields
            AddCorrespondingCustomFields(EntityType.Credential);
            AddCorrespondingCustomFields(EntityType.HoldersGrp); // Cardholder groups CustomFields
            
            // Rows are sorted newest first by event timestamp.
            Result.SortDescriptions.Add(new System.ComponentModel.SortDescription("EventTimestamp",
                                                                                  System.ComponentModel.ListSortDirection.Descending));
        }

        #endregion
    }
}
