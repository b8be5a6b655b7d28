/*
 * Builds the XML for a parking session that has gone into violation, adding the violation reason
 * and time to the session-event document from its base. It handles only the InViolation state, and
 * only while the violations export is enabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Exports.XmlObjects;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.Enumerations;
using SessionState = Lantedor.ParkingManagement.ParkingSessions.StateMachine.SessionState;

namespace Lantedor.ParkingManagement.Exports.XmlExporters
{
    public class ViolationXmlExporter : SessionEventXmlExporter<ParkingSessionViolationXml>
    {
        public ViolationXmlExporter(IConfigurationManager configurationManager,
            IParkingManagementProxy proxy, IReadRepository readRepository, IExportDirectory exportDirectory,
            ILogger logger) :
            base(configurationManager, proxy, readRepository, exportDirectory,
                logger, ParkingExportType.Violations)
        {
        }

        public override bool SupportsSessionExport(SessionState sessionState)
        {
            return IsActive && sessionState == SessionState.InViolation;
        }

        protected override async Task<ParkingSessionViolationXml> ConvertToXmlTypeAsync(IParkingSession session)
        {
            // A null base result means nothing to export and is passed through.
            var violationXml = await base.ConvertToXmlTypeAsync(session);
            if (violationXml == null)
            {
                return null;
            }

            // The last event with type 9736 supplies both the reason and the timestamp.
            var violationEvent =
                session.Events.LastOrDefault(e =>
                    e.EventType == 9736);

            var violationReason = violationEvent?.EventSubType;
            // The subtype is written by its ParkingSessionEventSubType name, or as an empty string
            // when it is null.
            violationXml.ViolationReason = violationReason != null
                ? ((ParkingSessionEventSubType) violationReason).ToString()
                : string.Empty;

            // Without such an event the timestamp falls back to the current UTC time, so the field
            // is never left unset.
            violationXml.TimestampUtc = violationEvent?.TimestampUtc ?? DateTime.UtcNow;

            return violationXml;
        }
    }
}
