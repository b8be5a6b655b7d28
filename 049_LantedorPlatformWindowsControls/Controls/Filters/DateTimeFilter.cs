// Written from its callers in 049 (date filters of the entity search and reports).
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>A time range: from <see cref="Start"/> to <see cref="End"/>, in local time.</summary>
    [XmlRoot]
    public class DateTimeCriteria : Criteria
    {
        public DateTimeCriteria(DateTime start, DateTime end, bool isDateOnly)
        {
            Start = start;
            End = end;
            IsDateOnly = isDateOnly;
            IsAbsolute = true;
        }

        /// <summary>A relative range: the last <paramref name="quanta"/> units up to now (040's status reports).</summary>
        public DateTimeCriteria(int quanta, RelativeTimeUnit timeUnit)
        {
            Quanta = quanta;
            TimeUnit = timeUnit;
        }

        /// <summary>For the XML serializer.</summary>
        public DateTimeCriteria()
        {
            IsAbsolute = true;
        }

        /// <summary>True for a range between two dates; false for a relative one (<see cref="Quanta"/> units).</summary>
        [XmlAttribute]
        public bool IsAbsolute { get; set; }

        [XmlAttribute]
        public int Quanta { get; set; }

        [XmlAttribute]
        public RelativeTimeUnit TimeUnit { get; set; }

        /// <summary>The last <paramref name="quanta"/> units up to now, in UTC; from the earliest time when the span does not fit.</summary>
        public static DataRange<DateTime> FlattenRelativeTimeRange(int quanta, RelativeTimeUnit timeUnit)
        {
            DateTime now = DateTime.UtcNow;
            DateTime start = DateTime.MinValue;
            try
            {
                start = now.Subtract(new TimeSpan(checked(quanta * Lantedor.Utils.TimeHelper.GetTickCountPerTimeUnit(timeUnit))));
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (OverflowException)
            {
            }

            return new DataRange<DateTime>(start, now);
        }

        [XmlAttribute]
        public DateTime Start { get; set; }

        [XmlAttribute]
        public DateTime End { get; set; }

        /// <summary>True when only days were chosen: the range then covers the whole end day.</summary>
        [XmlAttribute]
        public bool IsDateOnly { get; set; }

        /// <summary>
        /// The range to query, in UTC: a range of days runs from the start of its first day to the start of the day
        /// after its last; a range of times is returned as it is.
        /// </summary>
        public static DataRange<DateTime> FlattenTime(IDatastoreProxy proxy, DateTimeCriteria criteria)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }

            DateTime start = criteria.Start;
            DateTime end = criteria.End;
            if (criteria.IsDateOnly)
            {
                start = start.Date;
                end = end.Date.AddDays(1);
            }

            return new DataRange<DateTime>(ToUniversal(start), ToUniversal(end));
        }

        private static DateTime ToUniversal(DateTime value)
        {
            return value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
        }
    }

    /// <summary>Two date pickers giving a range of days; its value is a <see cref="DateTimeCriteria"/>.</summary>
    public class DateTimeFilter : FilterBase
    {
        private readonly DatePicker m_start = new DatePicker();
        private readonly DatePicker m_end = new DatePicker();
        private bool m_isDateTimeInFuture;

        public DateTimeFilter()
        {
            var panel = new StackPanel();
            panel.Children.Add(m_start);
            panel.Children.Add(m_end);
            Content = panel;

            ResetDates();
            m_start.SelectedDateChanged += OnSelectedDateChanged;
            m_end.SelectedDateChanged += OnSelectedDateChanged;
            RefreshValue();
        }

        /// <summary>True when the dates searched are to come (an expiration); the range then starts today.</summary>
        public bool IsDateTimeInFuture
        {
            get { return m_isDateTimeInFuture; }
            set
            {
                m_isDateTimeInFuture = value;
                ResetDates();
            }
        }

        /// <summary>Takes a <see cref="DateTimeFilterConfig"/> type among the parameters (040's reports pass one).</summary>
        public override void SetParameters(params object[] objParams)
        {
            foreach (object parameter in objParams ?? new object[0])
            {
                foreach (object item in parameter as object[] ?? new[] { parameter })
                {
                    var configType = item as Type;
                    if (configType != null && typeof(DateTimeFilterConfig).IsAssignableFrom(configType))
                    {
                        IsDateTimeInFuture = ((DateTimeFilterConfig)Activator.CreateInstance(configType)).IsInFuture;
                    }
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            ResetDates();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_start.SelectedDateChanged -= OnSelectedDateChanged;
                m_end.SelectedDateChanged -= OnSelectedDateChanged;
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            var criteria = Value as DateTimeCriteria;
            if (criteria != null)
            {
                m_start.SelectedDate = criteria.Start.Date;
                m_end.SelectedDate = criteria.End.Date;
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            DateTime start = m_start.SelectedDate ?? DateTime.Today;
            DateTime end = m_end.SelectedDate ?? start;
            Value = new DateTimeCriteria(start, end, true);
        }

        protected override void UpdateWarnings()
        {
            Warnings.Clear();
            var criteria = Value as DateTimeCriteria;
            if (IsApplied && criteria != null && criteria.End < criteria.Start)
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(4221)));
            }
        }

        protected override void ValidateState()
        {
            var criteria = Value as DateTimeCriteria;
            IsStateValid = criteria != null && criteria.End >= criteria.Start;
        }

        protected override void UpdateSummary()
        {
            var criteria = Value as DateTimeCriteria;
            Summary = criteria == null ? null : criteria.Start.ToString("d") + " - " + criteria.End.ToString("d");
            ShortSummary = Summary;
        }

        private void ResetDates()
        {
            // A week back from today, or a week ahead for dates to come.
            DateTime today = DateTime.Today;
            m_start.SelectedDate = m_isDateTimeInFuture ? today : today.AddDays(-7);
            m_end.SelectedDate = m_isDateTimeInFuture ? today.AddDays(7) : today;
        }

        private void OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshValue();
        }
    }
}
