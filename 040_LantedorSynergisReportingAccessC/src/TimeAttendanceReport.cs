using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using Lantedor.AccessControl.Resources;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Resources;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.Windows.Controls.Entities;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl.Converters;
using Lantedor.Synergis.Reporting.AccessControl.Data;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.AccessControl.Common.Data;
using Lantedor.Platform.Reporting.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// <para>The time and attendance report provides everything a payroll system or time and attendance software might need.</para>
    /// <para>Generate this report to display which cardholders has entered and exited the premises, at what time, and what zones were visited.</para>
    /// <para>Use this report to get detailed information about presence in the company, like worked hours in addition to routine door events.</para>
    /// </summary>
    [ExportFullReport(true)]
    [Report("{4D0992D9-408A-4b14-8948-B1958B4A740A}", 2069, "{789E8929-5211-47bc-B834-2F27513D332C}", Sentinel.Common.Enumerations.Images.SmallImage.TimeAttendance, Lantedor.AccessControl.Resources.Images.LargeImage.TimeAttendanceReport, 3875, 7043, TechnologyType.AccessControl)]
    [ReportPageLayout(PageLayout.PageLayoutLandscape)]
    [PrivilegeSecurity("{29FF9FE0-76F1-4379-8DBC-A61C5615DB5A}")]
    [DrillDown(EntityType.Cardholder)]
    [DrillDown(EntityType.Visitor)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public class TimeAttendanceReport : AccessControlReport
    {
        /// <summary>
        /// The date field, the date the cardholder punched the first "IN" card (yyyy-MM-dd).
        /// </summary>
        public const string DateField = "Date";
        /// <summary>
        /// The total time field, the total time that the cardholder spent within perimeter (seconds).
        /// </summary>
        public const string TotalTimeField = "TotalTime";
        /// <summary>
        /// The week day field, DateField converted into a Weekday.
        /// </summary>
        public const string WeekDayField = "WeekDay";

        /// <summary>
        /// Executes the report.
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            TimeAttendanceReportFilter filter = Filter as TimeAttendanceReportFilter;
            TimeAttendanceReportQuery report = this.ReportQuery as TimeAttendanceReportQuery;

            // Dereferences filter.Cardholders before the null check further down, so this call
            // requires both the filter and its Cardholders criterion to be set.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, filter.Cardholders.IncludedEntities, ValidFlags.Name | ValidFlags.Description | ValidFlags.Guid);

            List<Guid> areasGuids = new List<Guid>();

            if (filter.Areas != null)
            {
                areasGuids.AddRange(filter.Areas.IncludedEntities);
            }
            // A single selected id may be the system configuration entity rather than an area; in
            // that case it is replaced by its hierarchical children, which are then filtered to
            // real areas below.
            if (areasGuids.Count == 1)
            {
                IBOSystemConfiguration confEntity = Proxy.EntityManager.GetEntity<IBOSystemConfiguration>(areasGuids[0]);
                if (confEntity != null)
                {
                    areasGuids.Clear();
                    areasGuids.AddRange(confEntity.HierarchicalChildren);
                }
            }

            foreach (Guid areaGuid in areasGuids)
            {
                // Ids that do not resolve to an area are dropped without error.
                IBOArea area = Proxy.EntityManager.GetEntity<IBOArea>(areaGuid);
                if (area != null)
                {
                    report.AddEntityToQuery(area.EntityGuid, area.Type);
                }
            }
            if (filter.Cardholders != null)
            {
                foreach (Guid cardholderKey in filter.Cardholders.IncludedEntities)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(cardholderKey);
                    if (entity != null)
                    {
                        report.AddEntityToQuery(entity.EntityGuid, entity.Type);
                    }
                }
            }

            // With no departure time the query keeps its default time range.
            if (filter.DepartureTime != null)
            {
                report.TimeRange = FlattenTime(filter.DepartureTime);
            }

            // The returned cookie is what VerifyCookie checks, so results for an earlier or other
            // query are ignored.
            this.Cookie = Proxy.ReportManager.BeginReportQuery(report, this.Timeout);
        }

        /// <summary>
        /// Creates the handler for report engine query results.
        /// </summary>
        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as TimeAttendanceReportFilter;
            // Device time zones are used only when the user setting is on and the departure time
            // is absolute; a relative range or missing filter always uses the default.
            return new TimeAttendanceReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.DepartureTime != null && filter.DepartureTime.IsAbsolute);
        }

        #region Presentation
        /// <summary>
        /// Gets the description of the specified field.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public override IField GetField(string fieldName)
        {
            IField result;
            // Fields already registered are returned as is; new ones are built once and then
            // registered through InsertField.
            if (ContainsField(fieldName))
            {
                result = base.GetField(fieldName);
                return result;
            }
            else
            {
                switch (fieldName)
                {
                    case "AccessPointGroupName":
                        result = new Field(fieldName, typeof(string), true, 1896);
                        break;
                    case DateField:
                        TimeAttendanceDateConverter dateConverter = new TimeAttendanceDateConverter();
                        // The same converter instance serves both print and display so both show
                        // the date the same way.
                        result = new Field(fieldName, typeof(DateTime), true, 2008) { PrintValueConverter = dateConverter, DisplayValueConverter = dateConverter };
                        break;
                    case WeekDayField:
                        WeekdayConverter weekdayConverter = new WeekdayConverter();
                        result = new Field(fieldName, typeof(DayOfWeek), true, 2010) { PrintValueConverter = weekdayConverter, DisplayValueConverter = weekdayConverter };
                        break;
                    case TotalTimeField:
                        TimeAttendanceTotalTimeConverter totalTimeConverter = new TimeAttendanceTotalTimeConverter();
                        // Total time is stored as an int count of seconds, and the converter
                        // formats it for output.
                        result = new Field(fieldName, typeof(int), true, 2009) { PrintValueConverter = totalTimeConverter, DisplayValueConverter = totalTimeConverter };
                        break;
                    default:
                        result = base.GetField(fieldName);
                        break;
                }
                if (result != null)
                {
                    InsertField(result);
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the DataTemplate to display the specified field using base class converter
        /// </summary>
        public override DataTemplate GetFieldDataTemplate(string fieldName)
        {
            switch (fieldName)
            {
                case DateField:
                    return new Reporting.FieldTemplate(new TimeAttendanceDateConverter());
                case WeekDayField:
                    return new Reporting.FieldTemplate(new WeekdayConverter());
                case TotalTimeField:
                    return new Reporting.FieldTemplate(new TimeAttendanceTotalTimeConverter());
                default:
                    return base.GetFieldDataTemplate(fieldName);
            }
        }
        #endregion

        /// <summary>
        /// Creates the handler when Report.Filter object is required
        /// </summary>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new TimeAttendanceReportFilter();
        }

        /// <summary>
        /// Creates the handler when Report.Result object is required
        /// </summary>
        protected override ReportResultBase CreateReportResult()
        {
            return new TimeAttendanceReportResult();
        }

        /// <summary>
        /// Called to insert all the default fields that will be included in the result
        /// </summary>
        protected override void InsertDefaultFields()
        {
            this.InsertField(DateField, true);
            this.InsertField(WeekDayField, true);
            this.InsertField("CardholderFirstName", true);
            this.InsertField("CardholderLastName", true);
            this.InsertField("CardholderPicture", true, true);
            this.InsertField("AccessPointGroupName", true);
            this.InsertField(TotalTimeField, true);
            this.AddCorrespondingCustomFields(EntityType.Cardholder);
            this.InsertField("CardholderGuid");
            this.InsertField("AccessPointGroupGuid");
            // Default sort is by weekday ascending, in DayOfWeek order, so Sunday comes first.
            Result.SortDescriptions.Add(new SortDescription(WeekDayField, ListSortDirection.Ascending));
        }

        #region Query Results
        /// <summary>
        /// When the report query sends query results to the client
        /// </summary>
        protected override void OnProxyReportQueryResult(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.ReportQueryResultReceivedEventArgs e)
        {
            if (!VerifyCookie(e.MessageId))
            {
                return;
            }

            Sentinel.Common.DataSet.ReportDataSet data = (Sentinel.Common.DataSet.ReportDataSet)e.Result;
            // A result batch may carry no TAReport table; the data-received event is still raised.
            if (data.TAReport != null)
            {
                this.Result.MergeResult(data.TAReport);
                // The table is disposed after merging, so MergeResult must copy what it needs
                // rather than keep a reference.
                data.TAReport.Dispose();
            }

            DataReceivedEventArgs args = new DataReceivedEventArgs();
            this.OnDataReceived(args);
        }

        /// <summary>
        /// When the report query is completed on the server
        /// </summary>
        protected override void OnProxyReportQueryCompleted(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.ReportQueryCompletedEventArgs e)
        {
            if (!VerifyCookie(e.MessageId))
            {
                return;
            }

            if (!e.Successful)
            {
                // ThrowError is called before OnCompleted, so completion is signalled even for a
                // failed query, unless ThrowError itself throws.
                ThrowError(new ReportQueryError(e.ErrorSeverity, e.Error, string.Empty, e.SubResults));
            }

            this.OnCompleted(new ReportCompletedEventArg(e));
        }
        #endregion
    }
}
