/*
 * Reports are stored per entity and per report runtime type, so a newer report replaces only the
 * older one of the same type. Reports can be dropped by type for a set of entities. A diagnosis
 * copies the entity's reports under the lock, keeps those still within their safety interval, and
 * turns each verification result into one log item. All access to the map goes through one lock;
 * the filtering and mapping run outside it, on the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Services
{
    /// <summary>
    /// Keeps the latest health report of each type for each entity (filed by the role's health
    /// checkers) and answers an entity's diagnosis from them.
    /// </summary>
    public class EntityHealthService
    {
        private readonly object m_lock = new object();
        /// <summary>
        /// Entity guid to (report runtime type to latest report). Inner dictionaries are created on
        /// first report and remain even when emptied by RemoveReportOfType.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Type, EntityHealthReport>> m_reports = new Dictionary<Guid, Dictionary<Type, EntityHealthReport>>();

        /// <summary>Keeps the report in place of the entity's previous one of its type.</summary>
        public void ProcessEntityHealthReport(EntityHealthReport report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            lock (m_lock)
            {
                if (!m_reports.TryGetValue(report.EntityGuid, out var byType))
                    m_reports[report.EntityGuid] = byType = new Dictionary<Type, EntityHealthReport>();
                // Keyed by the runtime type, so two report subclasses for one entity are kept side
                // by side.
                byType[report.GetType()] = report;
            }
        }

        /// <summary>Drops the entities' reports of the type.</summary>
        public void RemoveReportOfType(IEnumerable<Guid> entities, Type reportType)
        {
            lock (m_lock)
            {
                foreach (var entity in entities)
                {
                    // Entities with no reports are skipped; removing a type that is absent does
                    // nothing.
                    if (m_reports.TryGetValue(entity, out var byType))
                        byType.Remove(reportType);
                }
            }
        }

        /// <summary>The results of the entity's reports that still hold, one log item a check.</summary>
        public Task<DiagnosticLogItem[]> DiagnoseAsync(Guid entity)
        {
            var now = DateTime.UtcNow;
            List<EntityHealthReport> reports;
            lock (m_lock)
            {
                // Copied under the lock so filing or removal can proceed while the copy is
                // filtered; an unknown entity yields an empty array.
                reports = m_reports.TryGetValue(entity, out var byType) ? byType.Values.ToList() : new List<EntityHealthReport>();
            }
            // A zero or negative safety interval means the report never lapses. Otherwise it holds
            // until its filing time plus the interval: filed 10:00 with 5 minutes, it is kept at
            // 10:04 and dropped at 10:06. A null result list adds nothing.
            var items = reports
                .Where(r => r.SafetyInterval <= TimeSpan.Zero || Filed(r) + r.SafetyInterval >= now)
                .SelectMany(r => r.VerificationResults ?? Enumerable.Empty<VerificationResultItem>())
                .Select(ToLogItem)
                .ToArray();
            // Everything is computed synchronously; the task is already complete when returned.
            return Task.FromResult(items);
        }

        private static DateTime Filed(EntityHealthReport report)
        {
            // The later of initiation and completion, so a report whose completion date is earlier
            // (for example never set) is timed from its initiation.
            return report.CompletionDateUtc > report.InitiationDateUtc ? report.CompletionDateUtc : report.InitiationDateUtc;
        }

        private static DiagnosticLogItem ToLogItem(VerificationResultItem item)
        {
            // Error and Warning carry their respective details; any other result becomes a success
            // item with the message only.
            switch (item.Result)
            {
                case VerificationResultItem.VerificationResult.Error:
                    return new DiagnosticLogItem(Convert.ToString(item.VerificationMessage), Result.Error, Convert.ToString(item.ErrorDetails));
                case VerificationResultItem.VerificationResult.Warning:
                    return new DiagnosticLogItem(Convert.ToString(item.VerificationMessage), Result.Warning, Convert.ToString(item.WarningDetails));
                default:
                    return new DiagnosticLogItem(Convert.ToString(item.VerificationMessage), Result.Success);
            }
        }
    }
}
