/*
 * Adds session timing data and the exit plate read to the XML built by the session-event base
 * exporter, for derived exporters that describe a whole session. All timestamps and durations come
 * from one Session model built from the session's event list, so they stay consistent with each
 * other. Derived classes call this first and then add their own fields.
 */
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Exports.XmlObjects;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.Proxy;

namespace Lantedor.ParkingManagement.Exports.XmlExporters
{
    public abstract class SessionXmlExporter<TXml>
        : SessionEventXmlExporter<TXml> where TXml : ParkingSessionXml, new()
    {
        protected SessionXmlExporter(IConfigurationManager configurationManager,
            IParkingManagementProxy proxy, IReadRepository readRepository, IExportDirectory exportDirectory,
            ILogger logger, ParkingExportType exportType) :
            base(configurationManager, proxy, readRepository, exportDirectory, logger, exportType)
        {
        }

        protected override async Task<TXml> ConvertToXmlTypeAsync(IParkingSession session)
        {
            var sessionXml = await base.ConvertToXmlTypeAsync(session);
            if (sessionXml == null)
            {
                // A null base result means nothing to export; TXml is a class type here, so
                // default returns null to the caller.
                return default(TXml);
            }

            // Each timestamp and duration below is read from this one model rather than computed
            // separately from the events.
            var sessionTimeStats =
                new Database.Domain.Model.Session(session.Events);

            sessionXml.StartTimestampUtc = sessionTimeStats.StartTime;
            sessionXml.ConvenienceTimestampUtc = sessionTimeStats.ConvenienceTime;
            sessionXml.PaidTimestampUtc = sessionTimeStats.FirstPaidTime;
            sessionXml.GracePeriodTimestampUtc = sessionTimeStats.GraceTime;
            sessionXml.ViolationTimestampUtc = sessionTimeStats.ViolationTime;
            sessionXml.EnforcedTimestampUtc = sessionTimeStats.EnforcedTime;
            sessionXml.CompletedTimestampUtc = sessionTimeStats.CompletedTime;
            sessionXml.TotalDuration = sessionTimeStats.TotalDuration;
            sessionXml.ConvenienceTimeDuration = sessionTimeStats.ConvenienceDuration;
            sessionXml.GracePeriodDuration = sessionTimeStats.GraceDuration;
            sessionXml.PaidDuration = sessionTimeStats.PaidDuration;
            sessionXml.EnforcedDuration = sessionTimeStats.EnforcedDuration;
            sessionXml.ViolationDuration = sessionTimeStats.ViolationDuration;

            // The exit read is set only when the session has an exit vehicle, and
            // AcquireImagesAsync is awaited on it, so the read is complete before the XML is
            // returned.
            if (session.ExitVehicle != null)
            {
                sessionXml.ExitRead = ToParkingSessionReadXml(session.ExitVehicle);
                await AcquireImagesAsync(sessionXml.ExitRead);
            }

            return sessionXml;
        }
    }
}
