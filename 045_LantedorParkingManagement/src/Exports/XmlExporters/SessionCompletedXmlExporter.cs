/*
 * Builds the XML for a completed parking session by extending the shared session document with the
 * reason the session ended. It handles only the Completed state, and only while the
 * session-completed export is enabled.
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
    public class SessionCompletedXmlExporter
        : SessionXmlExporter<ParkingSessionCompletedXml>
    {
        public SessionCompletedXmlExporter(IConfigurationManager configurationManager,
            IParkingManagementProxy proxy, IReadRepository readRepository, IExportDirectory exportDirectory,
            ILogger logger) :
            base(configurationManager, proxy, readRepository, exportDirectory,
                logger, ParkingExportType.SessionCompleted)
        {
        }

        public override bool SupportsSessionExport(SessionState sessionState)
        {
            return IsActive && sessionState == SessionState.Completed;
        }

        protected override async Task<ParkingSessionCompletedXml> ConvertToXmlTypeAsync(IParkingSession session)
        {
            // The base fills timestamps, durations and the exit read; a null result stops here, so
            // nothing is exported.
            var completedXml = await base.ConvertToXmlTypeAsync(session);
            if (completedXml == null)
            {
                return null;
            }

            // The reason is the subtype of the last event whose type is 9738; with no such event
            // it stays null.
            var sessionReason =
                session.Events.LastOrDefault(e =>
                    e.EventType == 9738)?.EventSubType;

            // A found subtype is cast to ParkingSessionEventSubType and written by its enum name;
            // otherwise the reason is an empty string.
            completedXml.CompletedReason = sessionReason != null
                ? ((ParkingSessionEventSubType) sessionReason).ToString()
                : string.Empty;

            return completedXml;
        }
    }
}
