/*
 * Defines the door activity report, which the surrounding framework finds through its attributes.
 * Execute translates a DoorActivityReportFilter into a DoorReportQuery: events, time range, doors,
 * cardholders, credentials and custom fields. It then starts the query and keeps the returned
 * cookie. The factory overrides provide the matching filter, query and result types, and Execute
 * relies on receiving those types. GetField creates two door-specific string fields on first
 * request and registers them. InsertDefaultFields shapes the default columns and sorts rows newest
 * first.
 */
#region Using Directives

using System;
using Lantedor.Directory.Proxy;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.Proxy;
using Lantedor.Sentinel.Common.Reporting;
using Lantedor.Sentinel.Conversion;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.ResourcesWPF;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Units;
using Lantedor;
using Lantedor.Platform.Reporting;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Units;
using Lantedor.Synergis.Common.Config;
using Lantedor.Platform.Common;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Utilities;
using Lantedor.Synergis.Common;
using System.ComponentModel;
using Lantedor.Platform.Common.UnitTesting;

#endregion Using Directives


namespace Lantedor.Synergis.Reporting.AccessControl
{

    /// <summary>
    /// Represents a report of the door activities.
    /// </summary>
    [Report("{9F5C71BA-3DB7-4c8f-A744-E9C506E91588}",
        738,
        "{789E8929-5211-47bc-B834-2F27513D332C}",
        Images.SmallImage.DoorBlue,
        Lantedor.AccessControl.Resources.Images.LargeImage.DoorBlue,
        3895,
        7039,
        TechnologyType.Access),
        DrillDown(EntityType.Door),
        FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a"),
        PrivilegeSecurity("{6FB20D7C-4153-4d96-80DB-53B6322CCFC9}"),
        ExportFullReport(true)
        ]
    public class DoorActivityReport : AccessPointGroupActivityReport
    {
        #region Execute Methods

        /// <summary>
        /// Executes this report.
        /// </summary>
        public override void Execute()
        {
            // The base runs first, and only then are Filter and ReportQuery read and filled.
            base.Execute();

            // Both `as` casts assume the types produced by CreateReportFilter and
            // CreateReportQuery. A different type would give null and fail at the first member
            // access below.
            DoorActivityReportFilter doorActivityReportFilter = Filter as DoorActivityReportFilter;
            DoorReportQuery doorReportQuery = ReportQuery as DoorReportQuery;

            if (doorActivityReportFilter.Events != null)
            {
                // A selected event set replaces the query's collection with a copy of the chosen
                // values.
                doorReportQuery.Events = new System.Collections.ObjectModel.Collection<EventTypeData>(doorActivityReportFilter.Events.Values);
            }
            else
            {
                // With no event criterion, every event the door entity type reports is appended to
                // the existing collection instead.
                foreach (EventTypeData eventTypeData in EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.Door))
                {
                    doorReportQuery.Events.Add(eventTypeData);
                }
            }

            if (doorActivityReportFilter.EventTime != null)
            {
                // When no time criterion is set, TimeRange keeps whatever value the query already
                // holds.
                doorReportQuery.TimeRange = this.FlattenTime(doorActivityReportFilter.EventTime);
            }

            if (doorActivityReportFilter.Doors != null)
            {
                // If expansion is required, the included and excluded lists are handed to the
                // query for expansion. Otherwise each included Guid is resolved locally.
                if (doorActivityReportFilter.Doors.RequiresExpansion)
                {
                    doorReportQuery.SetExpansion(doorActivityReportFilter.Doors.IncludedEntities, doorActivityReportFilter.Doors.ExcludedEntities);
                }
                else
                {
                    foreach (Guid guid in doorActivityReportFilter.Doors.IncludedEntities)
                    {
                        // Only entities that resolve as IBODoor are added, each with its own
                        // entity type. Unknown Guids and non-door entities, such as areas, are
                        // dropped in this branch.
                        IBODoor door = Proxy.EntityManager.GetEntity<IBOEntity>(guid) as IBODoor;
                        if (door != null)
                        {
                            doorReportQuery.AddEntityToQuery(guid, door.Type);
                        }
                    }
                }
            }

            if (doorActivityReportFilter.Cardholders != null)
            {
                // Cardholder criteria may hold visitors, cardholders or cardholder groups. Each is
                // added with the type of the resolved entity, and unresolvable Guids are skipped.
                foreach (Guid guid in doorActivityReportFilter.Cardholders.IncludedEntities)
                {
                    IBOEntity cardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (cardholder != null)
                    {
                        doorReportQuery.AddEntityToQuery(guid, cardholder.Type);
                    }
                }
            }

            if (doorActivityReportFilter.Credentials != null)
            {
                foreach (Guid guid in doorActivityReportFilter.Credentials.IncludedEntities)
                {
                    // Credential Guids are added as Credential without any lookup, so unknown
                    // Guids still reach the query.
                    doorReportQuery.AddEntityToQuery(guid, EntityType.Credential);
                }
            }

            if (doorActivityReportFilter.CustomFields != null)
            {
                // The selected custom field values are appended to the query's existing custom
                // field list.
                doorReportQuery.CustomFields.AddRange(((CustomFieldCriteria) doorActivityReportFilter.CustomFields).FilterValues);
            }

            // Starts the query with the report's Timeout and keeps the returned value in Cookie.
            Cookie = Proxy.ReportManager.BeginReportQuery(doorReportQuery, Timeout);
        }
        #endregion

        /// <summary>
        /// Creates the new report query.
        /// </summary>
        /// <returns></returns>
        protected override Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
        {
            var filter = Filter as DoorActivityReportFilter;
            // The flag is true only when all four hold: the current user queries using device time
            // zones, the filter is a door filter, it has an event time, and that time is absolute.
            // A relative time range, for example, gives false.
            var query = new DoorReportQuery(
                Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute);

            // Caps the number of result rows at the report's MaximumResultCount.
            query.MaxResultsCount = MaximumResultCount;

            return query;
        }

        /// <summary>
        /// Gets a field by its name
        /// </summary>
        /// <param name="fieldName">Name of the field</param>
        /// <returns>The field if it exists or null otherwise</returns>
        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;

            // A field that is already registered is returned by the base lookup without creating
            // another.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    // Two names get string fields built here with their own resource ids (1898 and
                    // 1883). Every other name is left to the base.
                    case "AccessPointGroupName":
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 1898);
                        break;
                    case DoorActivityReportResult.AccessPointDataSet.NameOfColumn:
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 1883);
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                // Only non-null fields are registered, so the next request for the same name takes
                // the first branch.
                if (field != null)
                {
                    InsertField(field);
                }
            }

            return field;
        }

        /// <summary>
        /// Creates the report filter.
        /// </summary>
        /// <returns></returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new DoorActivityReportFilter();
        }

        /// <summary>
        /// Creates the report result.
        /// </summary>
        /// <returns></returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new DoorActivityReportResult();
        }

        /// <summary>
        /// Inserts the default fields.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            base.InsertDefaultFields();

            // UnitTypeName is dropped from the inherited defaults, and UnitModel is added with
            // false as its second argument.
            RemoveField("UnitTypeName");
            InsertField("UnitModel", false);

            // Custom fields are added for each entity type that can appear on a door event row:
            // door, cardholder, credential and visitor.
            AddCorrespondingCustomFields(EntityType.Door);
            AddCorrespondingCustomFields(EntityType.Cardholder);
            AddCorrespondingCustomFields(EntityType.Credential);
            AddCorrespondingCustomFields(EntityType.Visitor);

            // Rows are sorted by EventTimestamp, newest first.
            Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Descending));
        }
    }
}
