/*
 * Checks the coverage rules behind door authorization and the rights tab's weekly view by reading
 * schedules from their XML with CoverageSerializer. Authorized turns granting and denying XML into
 * two CoverageSet objects, subtracts the denying set from the granting set over a one-day window
 * starting at the asked time, then tests that time. The other tests cast the deserialized coverage
 * to its concrete kind: one checks ordinal day matching, and the other folds a daily and a weekly
 * schedule into one WeeklyCoverage.
 */
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's authorized locations page (WPF) keeps a door when the coverage of its granting rules, less that of its
    // denying rules, covers the time asked about in the door's time zone; its access rights tab reads each rule's
    // schedule by kind. These are the coverage rules they rest on, through the schedules' XML as the Directory keeps it.
    public class ScheduleCoverageRuleTests
    {
        /// <summary>
        /// Monday and Friday, each from 8:00 to 17:00, with the times written as ISO 8601 durations
        /// from midnight; the first and third tests both use it.
        /// </summary>
        private const string OfficeHours =
            "<Coverage><Day Name=\"Monday\"><Range Start=\"PT8H\" End=\"PT17H\"/></Day><Day Name=\"Friday\"><Range Start=\"PT8H\" End=\"PT17H\"/></Day></Coverage>";

        /// <summary>
        /// With no granting XML the positive set is empty, so nothing is covered whatever the
        /// denying list holds.
        /// </summary>
        private static bool Authorized(IEnumerable<string> granting, IEnumerable<string> denying, DateTime at)
        {
            var positives = new List<CoverageBase>();
            var negatives = new List<CoverageBase>();
            foreach (var xml in granting)
                positives.Add(CoverageSerializer.Deserialize(xml));
            foreach (var xml in denying)
                negatives.Add(CoverageSerializer.Deserialize(xml));
            // The subtraction is taken over one day from at, which is enough because only the
            // instant at is then tested.
            return new CoverageSet(positives).Substract(new CoverageSet(negatives), at, TimeSpan.FromDays(1)).IsTimeCovered(new CoverageDateContext(at));
        }

        [Fact]
        public void A_denying_rule_takes_its_days_out_of_the_granting_rules()
        {
            // A specific-date schedule whose single range, PT0S to P1D, spans all of 25 December
            // 2026.
            const string Holiday = "<Coverage Type=\"Specific\"><Date Value=\"2026-12-25\"><Range Start=\"PT0S\" End=\"P1D\"/></Date></Coverage>";
            var friday = new DateTime(2026, 12, 18, 10, 0, 0);
            var christmas = new DateTime(2026, 12, 25, 10, 0, 0);

            // 18 December 2026 is a Friday, so 10:00 falls inside the 8:00 to 17:00 range.
            Assert.True(Authorized(new[] { OfficeHours }, new string[0], friday));
            Assert.True(Authorized(new[] { OfficeHours }, new[] { Holiday }, friday));
            // 25 December 2026 is also a Friday, but the whole-day holiday range is subtracted
            // from it.
            Assert.False(Authorized(new[] { OfficeHours }, new[] { Holiday }, christmas));
            // 10:00 plus 8 hours is 18:00, after the 17:00 end.
            Assert.False(Authorized(new[] { OfficeHours }, new string[0], friday.AddHours(8)));
            Assert.False(Authorized(new string[0], new string[0], friday));
        }

        [Fact]
        public void Ordinal_days_are_found_by_their_place_in_the_chosen_months()
        {
            // Three entries: the last Friday of December, the second Monday of every month (no
            // Months attribute), and day 1 of January and July for the whole day.
            const string Xml = "<Coverage Type=\"Ordinal\">"
                + "<DayOfWeek Ordinal=\"Last\" Day=\"Friday\" Months=\"December\"><Range Start=\"PT9H\" End=\"PT12H\"/></DayOfWeek>"
                + "<DayOfWeek Ordinal=\"Second\" Day=\"Monday\"><Range Start=\"PT9H\" End=\"PT12H\"/></DayOfWeek>"
                + "<DayOfMonth Day=\"1\" Months=\"January, July\"><Range Start=\"PT0S\" End=\"P1D\"/></DayOfMonth></Coverage>";
            var coverage = (OrdinalCoverage)CoverageSerializer.Deserialize(Xml);

            Assert.Equal(CoverageType.Ordinal, coverage.CoverageType);
            // The Fridays of December 2026 fall on the 4th, 11th, 18th and 25th, so the 25th is
            // the last.
            Assert.True(coverage.IsTimeCovered(new DateTime(2026, 12, 25, 10, 0, 0)));   // last Friday of December
            Assert.False(coverage.IsTimeCovered(new DateTime(2026, 12, 18, 10, 0, 0)));  // a Friday, not the last
            Assert.False(coverage.IsTimeCovered(new DateTime(2026, 11, 27, 10, 0, 0)));  // last Friday, not December
            Assert.True(coverage.IsTimeCovered(new DateTime(2026, 12, 14, 10, 0, 0)));   // second Monday
            Assert.False(coverage.IsTimeCovered(new DateTime(2026, 12, 7, 10, 0, 0)));   // first Monday
            // At 23:00, 1 July is still inside the whole-day range of day 1 of July.
            Assert.True(coverage.IsTimeCovered(new DateTime(2026, 7, 1, 23, 0, 0)));
            Assert.False(coverage.IsTimeCovered(new DateTime(2026, 8, 1, 23, 0, 0)));
        }

        [Fact]
        public void Daily_and_weekly_schedules_merge_into_the_week_the_rights_tab_draws()
        {
            var daily = CoverageSerializer.Deserialize("<Coverage Type=\"Daily\"><Range Start=\"PT6H\" End=\"PT7H\"/></Coverage>");
            Assert.Equal(CoverageType.Daily, daily.CoverageType);
            var weekly = CoverageSerializer.Deserialize(OfficeHours);
            Assert.Equal(CoverageType.Weekly, weekly.CoverageType);

            // Starts from an empty WeeklyCoverage, adds the daily 6:00 to 7:00 range to every day,
            // then adds the weekly office hours.
            var merged = WeeklyCoverage.Merge(WeeklyCoverage.Merge(new WeeklyCoverage(), (DailyCoverage)daily), (WeeklyCoverage)weekly);

            Assert.True(merged.IsTimeCovered(new DateTime(2026, 12, 13, 6, 30, 0)));    // Sunday, from the daily one
            Assert.True(merged.IsTimeCovered(new DateTime(2026, 12, 14, 16, 0, 0)));    // Monday, from the weekly one
            Assert.False(merged.IsTimeCovered(new DateTime(2026, 12, 15, 16, 0, 0)));   // Tuesday afternoon
            // Monday holds the daily 6:00 to 7:00 range and the weekly 8:00 to 17:00 range.
            Assert.Equal(2, merged[DayOfWeek.Monday].Ranges.Count);
            // The weekly schedule passed in still lacks the 6:00 range, so Merge does not write
            // into its argument.
            Assert.Null(((WeeklyCoverage)weekly)[DayOfWeek.Monday].Ranges.Find(r => r.LowerBound == TimeSpan.FromHours(6)));
        }
    }
}
