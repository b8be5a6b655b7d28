using System;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Exports.XmlObjects;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Proxy;

namespace Lantedor.ParkingManagement.Exports.XmlExporters
{
    /// <summary>
    /// Class for exporting a parking session event to XML.
    /// </summary>
    public abstract class SessionEventXmlExporter<TXml> : ParkingDataXmlExporter<IParkingSession, TXml>, ISessionEventExporter
        where TXml : ParkingSessionInfoXml, new()
    {
        #region Fields
        protected readonly IReadRepository ReadRepository;

        #endregion
        /// <summary>
        /// Returns whether or not the session export is supports exporting the provided session state.
        /// </summary>
        /// <param name="sessionState">The session state.</param>
        /// <returns><see langword="true"/> if the session state is supported; <see langword="false"/> if the session state is not supported.</returns>
        public abstract bool SupportsSessionExport(SessionState sessionState);

        protected SessionEventXmlExporter(IConfigurationManager configurationManager, IParkingManagementProxy proxy, IReadRepository readRepository, IExportDirectory exportDirectory, ILogger logger, ParkingExportType exportType)
            : base(configurationManager, proxy, exportDirectory, logger, exportType)
        {
            ReadRepository = readRepository;
        }

        /// <summary>
        /// Converts the objects to their XML View Metadata to be exported.
        /// </summary>
        /// <param name="session">The session to convert.</param>
        /// <returns>The parking session data transfer object.</returns>
        protected override async Task<TXml> ConvertToXmlTypeAsync(IParkingSession session)
        {
            // A session without events exports nothing; a null result is passed to the base
            // exporter.
            if (session?.Events == null) return null;

            // The task role gets reloaded but no missing sessions are triggered when a exit-only parking zone and task role are switched at the same time.
            var parkingArea = Proxy.GetOwnedParkingZone(session.ParkingZoneId);
            // A zone this role no longer owns yields null, so no file is written for that session.
            if (parkingArea == null) return null;

            // A missing rule gives Guid.Empty, and the rule fields are then written as empty
            // values rather than failing.
            var rule = Proxy.GetParkingZoneRule(session.Rule?.ParkingZoneRuleId ?? Guid.Empty);

            var sessionXml = new TXml()
            {
                ParkingZoneId = parkingArea.EntityGuid,
                ParkingZoneName = parkingArea.Name,
                ParkingRuleId = rule?.EntityGuid ?? Guid.Empty,
                ParkingRuleName = rule?.Name ?? string.Empty,
                SessionId = session.Id
            };

            if (session.EntryVehicle != null)
            {
                // Without an entry vehicle EntranceRead stays null, and PreferredPlateNumber falls
                // back to the exit plate or UnknownVehicle.
                sessionXml.EntranceRead = ToParkingSessionReadXml(session.EntryVehicle);
                await AcquireImagesAsync(sessionXml.EntranceRead);
            }

            return sessionXml;
        }

        /// <summary>
        /// Gets the images associated with a parking session XML read.
        /// </summary>
        /// <param name="readXml">The read XML.</param>
        protected async Task AcquireImagesAsync(ParkingSessionReadXml readXml)
        {
            // The images setting is read on each call, so a configuration change takes effect on
            // the next export.
            if (ConfigurationManager.ParkingExportConfig.ExportVehicleImages)
            {
                // The read is looked up by InternalReadId, since one read can hold several
                // vehicles and only this id picks the right one.
                var image = await ReadRepository.GetReadImageByIdAsync(readXml.InternalReadId, RetrieveImagesOptions.OneImagePerRead);
                if (image != null)
                {
                    // Convert.ToBase64String throws on a null byte array, so both images must be
                    // present whenever the returned image object is not null.
                    readXml.ContextImage = Convert.ToBase64String(image.ContextImage);
                    readXml.LprImage = Convert.ToBase64String(image.LprImage);
                }
            }
        }

        /// <summary>
        /// Converts the vehicle into a ParkingSessionReadXml object.
        /// </summary>
        /// <param name="vehicle">The vehicle.</param>
        /// <returns>The vehicle as a ParkingSessionReadXml object.</returns>
        protected ParkingSessionReadXml ToParkingSessionReadXml(Vehicle vehicle)
        {
            return new ParkingSessionReadXml()
            {
                ReadId = vehicle.Id,
                InternalReadId = vehicle.InternalId,
                UnitId = vehicle.UnitId,
                DeviceId = vehicle.DeviceId,
                PlateNumber = vehicle.PlateNumber,
                PlateState = vehicle.PlateState,
                ReadTimestampUtc = vehicle.TimestampUtc
            };
        }
    }
}
