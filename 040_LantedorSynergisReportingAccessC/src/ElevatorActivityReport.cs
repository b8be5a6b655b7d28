/*
 * Defines the elevator activity report, which the framework finds through its attributes. Execute
 * turns an ElevatorActivityReportFilter into an ElevatorReportQuery: events, time range,
 * elevators, cardholders, credentials and custom fields. It then starts the query and keeps the
 * returned cookie. The factory overrides provide the elevator filter, query and result types that
 * Execute casts to. GetField builds two elevator-specific string fields on first request.
 * InsertDefaultFields swaps the unit column, adds custom fields and sorts newest first.
 */
#region Using Directives

using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.Proxy;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Reporting;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Platform.Reporting;
using Lantedor.Synergis.Windows.Units;
using Lantedor.AccessControl.Windows.Controls.Filters;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Conversion;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common;
using Lantedor;
using Lantedor.Platform.Common;
using System;
using System.ComponentModel;

#endregion Using Directives


namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Represents a report of the elevator activities.
    /// </summary>
    [Report(
        "{5E1544D7-CC11-46a3-A237-AE135C97D065}",
        1983,
        "{789E8929-5211-47bc-B834-2F27513D332C}",
        Sentinel.Common.Enumerations.Images.SmallImage.Elevator,
        Lantedor.AccessControl.Resources.Images.LargeImage.Elevator,
        3860,
        7045,
        TechnologyType.Access),
        DrillDown(EntityType.Elevator),
        FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a"),
        PrivilegeSecurity("{A24A523A-FF83-4d83-9CFF-A9CDE38A4247}"),
        ExportFullReport(true)
    ]
    public class ElevatorActivityReport : AccessPointGroupActivityReport
    {
        #region Execute Methods

        /// <summary>
        /// Executes this report.
        /// </summary>
        public override void Execute()
        {
            // The base runs before Filter and ReportQuery are read.
            base.Execute();

            // The casts assume the types returned by CreateReportFilter and CreateReportQuery. Any
            // other type gives null, and the member access below fails.
            ElevatorActivityReportFilter elevatorActivityReportFilter = Filter as ElevatorActivityReportFilter;
            ElevatorReportQuery elevatorReportQuery = ReportQuery as ElevatorReportQuery;

            if (elevatorActivityReportFilter.Events != null)
            {
                // A selected event set replaces the query's event collection with a copy.
                elevatorReportQuery.Events = new System.Collections.ObjectModel.Collection<EventTypeData>(elevatorActivityReportFilter.Events.Values);
            }
            else
            {
                // With no event criterion, every event reported for the elevator entity type is
                // appended.
                foreach (EventTypeData eventTypeData in EntityEventsProvider.GetEntityReportedEvents(Proxy, EntityType.Elevator))
                {
                    elevatorReportQuery.Events.Add(eventTypeData);
                }
            }

            if (elevatorActivityReportFilter.EventTime != null)
            {
                // Without an event time, TimeRange is left unchanged.
                elevatorReportQuery.TimeRange = this.FlattenTime(elevatorActivityReportFilter.EventTime);
            }

            if (elevatorActivityReportFilter.Elevators != null)
            {
                // Expansion hands the included and excluded entities to the query. Otherwise each
                // included Guid is resolved here.
                if (elevatorActivityReportFilter.Elevators.RequiresExpansion)
                {
                    elevatorReportQuery.SetExpansion(elevatorActivityReportFilter.Elevators.IncludedEntities, elevatorActivityReportFilter.Elevators.ExcludedEntities);
                }
                else
                {
                    foreach (Guid guid in elevatorActivityReportFilter.Elevators.IncludedEntities)
                    {
                        // Unlike the door report, any entity that resolves is added with its own
                        // type, not only a specific interface. Unresolved Guids are skipped.
                        IBOEntity elevator = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                        if (elevator != null)
                        {
                            elevatorReportQuery.AddEntityToQuery(guid, elevator.Type);
                        }
                    }
                }
            }

            if (elevatorActivityReportFilter.Cardholders != null)
            {
                foreach (Guid guid in elevatorActivityReportFilter.Cardholders.IncludedEntities)
                {
                    // Cardholder entries are added with the resolved entity's type. Guids that do
                    // not resolve are dropped.
                    IBOEntity cardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (cardholder != null)
                    {
                        elevatorReportQuery.AddEntityToQuery(guid, cardholder.Type);
                    }
                }
            }

            if (elevatorActivityReportFilter.Credentials != null)
            {
                foreach (Guid guid in elevatorActivityReportFilter.Credentials.IncludedEntities)
                {
                    // Credentials are added as Credential without being resolved first.
                    elevatorReportQuery.AddEntityToQuery(guid, EntityType.Credential);
                }
            }

            if (elevatorActivityReportFilter.CustomFields != null)
            {
                // The selected custom field values are appended to the query.
                elevatorReportQuery.CustomFields.AddRange(((CustomFieldCriteria) elevatorActivityReportFilter.CustomFields).FilterValues);
            }

            // Starts the query with Timeout and stores the returned value in Cookie.
            Cookie = Proxy.ReportManager.BeginReportQuery(elevatorReportQuery, Timeout);
        }
        #endregion

        /// <summary>
        /// Creates the new report query.
        /// </summary>
        /// <returns></returns>
        protected override Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
        {
            var filter = Filter as ElevatorActivityReportFilter;
            // True only when the user queries using device time zones, the filter is an elevator
            // filter, and it has an absolute event time. Otherwise false.
            var query = new ElevatorReportQuery(
                 Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute);

            // Limits the number of result rows to MaximumResultCount.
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

            // Already registered fields come straight from the base.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    // Two names get string fields with resource ids 1984 and 1904. Any other name
                    // goes to the base.
                    case "AccessPointGroupName":
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 1984);
                        break;
                    case ElevatorActivityReportResult.AccessPointDataSet.NameOfColumn:
                        field = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 1904);
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                // A non-null field is registered so later calls reuse it.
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
            return new ElevatorActivityReportFilter();
        }

        /// <summary>
        /// Creates the report result.
        /// </summary>
        /// <returns></returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new ElevatorActivityReportResult();
        }

        /// <summary>
        /// Inserts the default fields.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            base.InsertDefaultFields();

            // UnitTypeName is replaced by UnitModel, which is inserted with false as its second
            // argument.
            RemoveField("UnitTypeName");
            InsertField("UnitModel", false);

            // Custom fields are added for elevator, cardholder, credential and visitor entities.
            AddCorrespondingCustomFields(EntityType.Elevator);
            AddCorrespondingCustomFields(EntityType.Cardholder);
            AddCorrespondingCustomFields(EntityType.Credential);
            AddCorrespondingCustomFields(EntityType.Visitor);

            // Default ordering is EventTimestamp descending, newest events first.
            Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Descending));
        }
    }
}
