using System;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Filter for the report for the Time &amp; Attendance report
    /// </summary>
    [XmlRoot]
    public class TimeAttendanceReportFilter : AccessControlReportFilter
    {
        #region Constructors

        /// <summary>
        /// Instantiate the report Filter
        /// </summary>
        public TimeAttendanceReportFilter()
        {
            // Both criteria are created here so SetDefaultFilter and the report can use them
            // without a null check; the XML elements are declared non-nullable to match.
            Cardholders = new EntityCriteria();
            Areas = new EntityCriteria();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the areas used in this report
        /// </summary>
        [XmlElement(IsNullable = false), DefaultFilter]
        [ReportFilter(141, true, typeof(EntityFilter), typeof(AreaFilterConfig))]
        public EntityCriteria Areas { get; set; }

        /// <summary>
        /// Gets or sets the cardholders used in this report
        /// </summary>
        [XmlElement(IsNullable = false)]
        [ReportFilter(146, true, typeof(EntityFilter), EntityType.Cardholder, EntityType.CardholderGroup, EntityType.Visitor, WarningMode.EntityExisting)]
        public EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the report time filter
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(685, false, typeof(DateTimeFilter), typeof(OneDayDateTimeFilterConfig))]
        public DateTimeCriteria DepartureTime { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the default filter for this report
        /// </summary>
        /// <param name="value">the default filter</param>
        /// <returns>always true</returns>
        public override bool SetDefaultFilter(object value)
        {
            // Only a Guid default is applied; any other value leaves the cardholder selection
            // untouched, yet the method still reports success.
            if (value is Guid)
            {
                // Clearing first makes the drilled-down cardholder the only included entity
                // instead of adding it to an earlier selection.
                Cardholders.IncludedEntities.Clear();
                Cardholders.IncludedEntities.Add((Guid)value);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// A config for the start filter.
        /// </summary>
        private sealed class OneDayDateTimeFilterConfig : DateTimeFilterConfig
        {
            /// <summary>
            /// Gets the minimum time offset.
            /// </summary>
            public override TimeSpan MinimumOffset => TimeSpan.FromHours(1);

            /// <summary>
            /// Gets the initial time offset.
            /// </summary>
            public override TimeSpan InitialOffset => TimeSpan.FromDays(1);
        }
    }
}
