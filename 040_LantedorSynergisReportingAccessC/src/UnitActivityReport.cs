/*
 * Defines the unit activity report over events raised by HID units. Execute reads the
 * UnitActivityReportFilter made by CreateReportFilter and fills the UnitReportQuery made by
 * CreateReportQuery with event types, a time range and the selected units. It then starts the
 * query through the proxy's report manager and keeps the returned cookie. UnitActivityReportResult
 * fills the Tamper column from each row's XmlData column, and the field methods expose Tamper as a
 * string field with VisitorPII security.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Report;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.AccessControl.Resources.Images;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Windows.Data.Criterias;


#region Task and Report Configuration
namespace Lantedor.Synergis.Reporting.AccessControl
{
    [TaskConfiguration(ApplicationType.SecurityCenter, ApplicationType.SecurityDesk)]
    [DrillDown(EntityType.HIDUnit)]
    [ReportPageLayout(PageLayout.Landscape)]
    [ExportFullReport(true)]
    [ReportConfiguration(typeof(ProxyReportConfiguration))]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("{86F3AEE4-F211-4d79-A518-015BD76C12C9}")]
    [Report("{99A12556-AF43-4434-B0FC-1F8A03CAE17E}", 1296, "{340CEF30-B673-48de-A568-5C5E7FD6770B}",
        (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)ReportImages.TaskActivityReports16,
        (LargeImage)ReportImages.TaskActivityReports32,
        2890,
        7066,
        Lantedor.TechnologyType.Synergis)]
    #endregion

    public class UnitActivityReport : ActivityReportBase
    {
        #region Public Consts

       
        /// <summary>
        /// Result column holding per-event XML, which UnitActivityReportResult parses to fill the
        /// Tamper column.
        /// </summary>
        public const string XmlDataColumn = "XmlData";
        public const string TamperColumn = "Tamper";

        #endregion Public Consts

        #region Public Methods

        /// <summary>
        /// Executes this instance
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            // Filter and ReportQuery are cast with as and then used without null checks, so they
            // must be the types this report creates.
            var filter = Filter as UnitActivityReportFilter;
            var query = ReportQuery as UnitReportQuery;
            
            // Events chosen in the filter replace the query's event collection; with no event
            // criteria, every event type reported for HID units is added to the existing
            // collection.
            if (filter.Events != null)
            {
                query.Events = new System.Collections.ObjectModel.Collection<EventTypeData>(filter.Events.Values);
            }
            else
            {
                foreach (var item in EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.HIDUnit))
                {
                    query.Events.Add(item);
                }
            }

            // Without a time filter the query's time range is left as it is.
            if (filter.EventTime != null)
            {
                query.TimeRange = FlattenTime(filter.EventTime);
            }

            if (filter.Units != null)
            {
                // Each included GUID is resolved through the entity manager, and GUIDs that
                // resolve to null are dropped.
                foreach (var boEntity in from guidEntity in filter.Units.IncludedEntities
                    select Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity)
                    into boEntity
                    where boEntity != null
                    select boEntity)
                {
                    // Entities that are not HID units are skipped.
                    if (boEntity.Type == EntityType.HIDUnit)
                    {
                        // The unit's network parent is added as a target role only once, so
                        // several units on one parent add it a single time; an empty GUID is never
                        // added.
                        var pcu = boEntity.NetworkParent;
                        if (pcu != Guid.Empty && !query.TargetRoles.Contains(pcu))
                            query.TargetRoles.Add(pcu);

                        // Units already in QueryEntities are not added again, so a repeated GUID
                        // gives one query entry.
                        if (!query.QueryEntities.ContainsKey(boEntity.EntityGuid))
                            query.AddEntityToQuery(boEntity.EntityGuid, boEntity.Type);
                    }
                }
            }

            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Creates the report query.
        /// </summary>
        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as UnitActivityReportFilter;
            // Device time zones are used only when the current user opts in and the filter has an
            // absolute event time; a relative time or a missing filter turns them off.
            var query = new UnitReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && (filter.EventTime != null && filter.EventTime.IsAbsolute))
            {
                MaxResultsCount = MaximumResultCount
            };
            return query;
        }

        public override IField CreateField(string fieldName)
        {
            // BuildField's result is used first, with the base implementation as the fallback on
            // null.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            switch (fieldName)
            {
                // The standard event and unit columns are built by ProxyReport, Tamper is a string
                // field marked VisitorPII, and any other name becomes an int field.
                case "EventID":
                case "EventTimestamp":
                case "EventName":
                case "UnitName":
                case "UnitModel":
                case "OfflinePeriodType":
                    return ProxyReport.BuildField(workspace, fieldName);
                case TamperColumn:
                    return new Field(TamperColumn, typeof(string), true) { Security = FieldSecurity.VisitorPII };
                default:
                    return new Field(fieldName, typeof(int));
            }
        }

        public override IField GetField(string fieldName)
        {
            IField field = null;
            // Fields already in the report come from the base; Tamper is built on demand when
            // absent, and any other unknown name gives null.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else if (fieldName == UnitActivityReport.TamperColumn)
            {
                field = new Field(UnitActivityReport.TamperColumn, typeof(string), true) { Security = FieldSecurity.VisitorPII };
            }

            return field;
        }

        /// <summary>
        /// Creates a unit activity report filter
        /// </summary>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new UnitActivityReportFilter();
        }

        /// <summary>
        /// Creates a unit activity report resut
        /// </summary>
        protected override ReportResultBase CreateReportResult()
        {
            return new UnitActivityReportResult();
        }

        /// <summary>
        /// Inserts the default report fields
        /// </summary>
        protected override void InsertDefaultFields()
        {
            base.InsertDefaultFields();

            // Remove unused fields
            RemoveField(UnitTypeName);

            // Insert new fields
            InsertField(EventName);
            InsertField(UnitName);
            InsertField(TamperColumn);
            InsertField(UnitModel, false);

            // Custom fields defined for HID units are added, and rows are sorted by event time,
            // oldest first.
            AddCorrespondingCustomFields(EntityType.HIDUnit);

            Result.SortDescriptions.Add(new SortDescription(EventTimestamp, ListSortDirection.Ascending));
        }

        #endregion Protected Methods
    }
}
