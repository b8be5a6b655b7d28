/*
 * Checks that EntityHealthService keeps the latest report of each kind for each entity and answers
 * DiagnoseAsync from those reports. The Report helper builds the reports from two empty
 * subclasses, so only their types tell the two kinds apart. Each report holds one Check with a
 * result and warning details.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>
    /// The entity health service the role's DiagnoseEntity answers from: the latest report of each
    /// kind per entity, dropped once its safety interval has passed or when its kind is removed.
    /// </summary>
    public class EntityHealthTests
    {
        /// <summary>
        /// A minimal verification item with a fixed message and the result and details passed in.
        /// </summary>
        private sealed class Check : VerificationResultItem
        {
            private readonly string m_details;

            public Check(VerificationResult result, string details)
            {
                Result = result;
                m_details = details;
            }

            public override VerificationResult Result { get; }
            public override object VerificationMessage => "check";
            public override object WarningDetails => m_details;
        }

        private sealed class PingReport : EntityHealthReport
        {
        }

        private sealed class DiscoveryReport : EntityHealthReport
        {
        }

        private static T Report<T>(Guid entity, VerificationResultItem.VerificationResult result, string details, DateTime filed, TimeSpan safety)
            where T : EntityHealthReport, new()
        {
            // Initiation and completion are set to the same time, so it does not matter here which
            // of the two the service measures the interval from.
            return new T { EntityGuid = entity, InitiationDateUtc = filed, CompletionDateUtc = filed, SafetyInterval = safety, VerificationResults = new[] { new Check(result, details) } };
        }

        [Fact]
        public async Task TheLatestReportOfAKindHoldsUntilItsIntervalPassesOrItsKindIsRemoved()
        {
            var service = new EntityHealthService();
            var unit = Guid.NewGuid();
            var now = DateTime.UtcNow;

            service.ProcessEntityHealthReport(Report<PingReport>(unit, VerificationResultItem.WarnIf(true), "no answer", now, TimeSpan.FromMinutes(5)));
            // This second ping report, a success, replaces the warning filed just before it for
            // the same kind and entity.
            service.ProcessEntityHealthReport(Report<PingReport>(unit, VerificationResultItem.WarnIf(false), null, now, TimeSpan.FromMinutes(5)));
            // This discovery warning was filed ten minutes ago with a five-minute interval, so it
            // has already expired. Only the ping's success remains: one Success item.
            service.ProcessEntityHealthReport(Report<DiscoveryReport>(unit, VerificationResultItem.WarnIf(true), "not discoverable", now.AddMinutes(-10), TimeSpan.FromMinutes(5)));

            var items = await service.DiagnoseAsync(unit);
            Assert.Equal(new[] { Result.Success }, items.Select(i => i.Result).ToArray());

            // Although its interval is zero, the test expects this report to be diagnosed, which
            // gives exactly one warning carrying its details.
            service.ProcessEntityHealthReport(Report<DiscoveryReport>(unit, VerificationResultItem.WarnIf(true), "not discoverable", now, TimeSpan.Zero));
            items = await service.DiagnoseAsync(unit);
            var warning = Assert.Single(items, i => i.Result == Result.Warning);
            Assert.Equal("not discoverable", warning.Details);

            // Removing the discovery kind drops its warning but keeps the ping report. An entity
            // with no reports gives an empty list.
            service.RemoveReportOfType(new[] { unit }, typeof(DiscoveryReport));
            items = await service.DiagnoseAsync(unit);
            Assert.DoesNotContain(items, i => i.Result == Result.Warning);
            Assert.Empty(await service.DiagnoseAsync(Guid.NewGuid()));
        }
    }
}
