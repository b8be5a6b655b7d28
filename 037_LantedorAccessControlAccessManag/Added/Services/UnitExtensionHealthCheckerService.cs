/*
 * Runs once, when Start is called, and sends the health service one report per unit saying whether
 * the unit carries extension settings. The repository supplies the units, and the
 * EntityHealthService takes each report as it is built. Nothing repeats the check later, so an
 * extension set afterwards is not reported by this code.
 */
using System;
using System.Linq;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Files, for each unit, whether its extension is set (its extension's settings are known to the role).</summary>
    internal class UnitExtensionHealthCheckerService
    {
        private readonly EntityHealthService m_entityHealthService;
        private readonly IUnitRepository m_unitRepository;

        public UnitExtensionHealthCheckerService(EntityHealthService entityHealthService, IUnitRepository unitRepository)
        {
            m_entityHealthService = entityHealthService;
            m_unitRepository = unitRepository;
        }

        public void Start()
        {
            // All reports share one timestamp: the check is instant, so start and completion are
            // the same moment.
            var now = DateTime.UtcNow;
            // Entries for which GetUnitByGuid returns null are skipped and get no report.
            foreach (var unit in m_unitRepository.Units.Select(m_unitRepository.GetUnitByGuid).Where(u => u != null))
            {
                // A missing configuration and an empty or null ExtensionXml both count as not
                // configured. The flag is negated for WarnIf, so the condition passed is true only
                // for such units.
                var configured = !string.IsNullOrEmpty(unit.Configuration?.ExtensionXml);
                m_entityHealthService.ProcessEntityHealthReport(new UnitExtensionReport
                {
                    EntityGuid = unit.EntityGuid,
                    InitiationDateUtc = now,
                    CompletionDateUtc = now,
                    Reason = "Unit extension checker start",
                    VerificationResults = new[] { new UnitExtensionReport.ExtensionIsSet(VerificationResultItem.WarnIf(!configured)) },
                });
            }
        }

        internal sealed class UnitExtensionReport : EntityHealthReport
        {
            public sealed class ExtensionIsSet : VerificationResultItem
            {
                public ExtensionIsSet(VerificationResult result)
                {
                    Result = result;
                }

                public override VerificationResult Result { get; }
                public override object VerificationMessage => "The unit's extension is set";
                public override object WarningDetails => "The role holds no settings of the unit's extension";
            }
        }
    }
}
