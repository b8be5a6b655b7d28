/*
 * Turns a transfer group schedule into a short localized recurrence text. A disabled or missing
 * schedule, or one whose frequency is not positive, yields the Disabled text. Otherwise a weekday
 * schedule lists its chosen days with the start time, and an interval schedule is described as
 * daily, hourly or in minutes. Time text comes from an inner TransferDateTimeToStringConverter,
 * which gets a time zone service only after Initialize has passed it a workspace.
 */
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class ScheduleToRecurrenceConverter : WorkspaceConverter
    {
        /// <summary>
        /// The inner converter is reused for every call to format the start time. It only has the
        /// workspace time zone service after this class's Initialize has run with a non-null
        /// workspace.
        /// </summary>
        private readonly TransferDateTimeToStringConverter m_dateTimeToStringConverter = new TransferDateTimeToStringConverter();

        private const int MinutesPerDay = 1440;
        private const int MinutesPerHour = 60;
        private const int MinutesPerWeek = 1440 * 7;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var schedule = value as TransferGroupScheduleXml;
            if (schedule != null && schedule.Enabled)
            {
                // Frequency is read as minutes, matching the constants above. Zero or negative
                // values fall through to the Disabled text even when days of week are chosen.
                int freq = schedule.Frequency;
                if (freq > 0)
                {
                    DateTime startTime = schedule.StartTime.ToUniversalTime();

                    // The weekday mode is checked before the frequency rules, so a weekday
                    // schedule never produces an hourly or minutes text.
                    if (schedule.UseDaysOfWeek)
                    {
                        object dateTimeString = m_dateTimeToStringConverter.Convert(startTime, typeof(DateTime), "TimeNoSeconds", culture);
                        // With all seven days set, the list collapses to the brief every-day
                        // wording instead of naming each day.
                        if (schedule.Monday && schedule.Tuesday && schedule.Wednesday && schedule.Thursday && schedule.Friday
                             && schedule.Saturday && schedule.Sunday)
                        {
                            return string.Format("{0} {1} {2}", TLanguage.GetString(Tag.EveryBrief), TLanguage.GetString(Tag.At), dateTimeString);
                        }

                        var scheduleString = TLanguage.GetString(Tag.RunEvery);
                        // Selected days are appended in Monday-to-Sunday order: the first one gets
                        // the RunEvery prefix and later ones a comma, e.g. Monday and Friday give
                        // "RunEvery Monday, Friday". If no day is set, this stays empty and the
                        // result begins with a space before the At text.
                        string daysOfWeek = string.Empty;

                        if (schedule.Monday)
                        {
                            daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Monday));
                        }
                        if (schedule.Tuesday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Tuesday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Tuesday));
                        }
                        if (schedule.Wednesday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Wednesday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Wednesday));
                        }
                        if (schedule.Thursday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Thursday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Thursday));
                        }
                        if (schedule.Friday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Friday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Friday));
                        }
                        if (schedule.Saturday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Saturday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Saturday));
                        }
                        if (schedule.Sunday)
                        {
                            if (string.IsNullOrEmpty(daysOfWeek))
                                daysOfWeek = string.Format("{0} {1}", scheduleString, TLanguage.GetString(Tag.Sunday));
                            else
                                daysOfWeek = string.Format("{0}, {1}", daysOfWeek, TLanguage.GetString(Tag.Sunday));
                        }

                        return string.Format("{0} {1} {2}", daysOfWeek, TLanguage.GetString(Tag.At), dateTimeString);
                    }
                    
                    // Whole days are tested before whole hours, so 2880 minutes reads as the
                    // every-day wording at the start time rather than 48 hours. The day count
                    // itself is not shown in that case.
                    if (freq % MinutesPerDay == 0)
                    {
                        object dateTimeString = m_dateTimeToStringConverter.Convert(startTime, typeof(DateTime), "TimeNoSeconds", culture);
                        return string.Format("{0} {1} {2}", TLanguage.GetString(Tag.EveryBrief), TLanguage.GetString(Tag.At), dateTimeString);
                    }
                    
                    // For example, 120 gives the RunEvery text, 2 and the Hour text, while 90
                    // falls through to the RunEvery text, 90 and the Minutes text.
                    if (freq % MinutesPerHour == 0)
                    {
                        return string.Format("{0} {1} {2}", TLanguage.GetString(Tag.RunEvery), (freq / MinutesPerHour), TLanguage.GetString(Tag.Hour));
                    }

                    return string.Format("{0} {1} {2}", TLanguage.GetString(Tag.RunEvery), freq, TLanguage.GetString(Tag.Minutes));
                }
            }
            return TLanguage.GetString(Tag.Disabled);
        }

        public override void Initialize(IWorkspace workspace)
        {
            // Base initialization sets Workspace. The inner converter is initialized only when
            // Workspace is non-null; otherwise it stays without a time zone service.
            base.Initialize(workspace);

            if (Workspace != null)
            {
                m_dateTimeToStringConverter.Initialize(Workspace);
            }
        }
    }
}
