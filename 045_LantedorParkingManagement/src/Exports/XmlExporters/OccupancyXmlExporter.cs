/*
 * Turns a collection of parking zone statistics into one occupancy XML document tagged with the
 * owning role, which the base exporter then writes to the export folder. It is active only while
 * the occupancy export type is enabled in configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Exports.XmlObjects;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.Proxy;

namespace Lantedor.ParkingManagement.Exports.XmlExporters
{
    public class OccupancyXmlExporter : ParkingDataXmlExporter<ICollection<ParkingStatistic>, ParkingOccupanciesXml>,
        IOccupancyExporter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OccupancyXmlExporter"/> class.
        /// </summary>
        public OccupancyXmlExporter(IConfigurationManager configurationManager, IParkingManagementProxy proxy,
            IExportDirectory exportDirectory, ILogger logger) : base(
            configurationManager, proxy, exportDirectory, logger, ParkingExportType.Occupancy)
        {
        }

        /// <summary>
        /// Converts to XML type asynchronous.
        /// </summary>
        /// <param name="dataToExport">The data to export.</param>
        /// <returns></returns>
        protected override Task<ParkingOccupanciesXml> ConvertToXmlTypeAsync(
            ICollection<ParkingStatistic> dataToExport)
        {
            // A null or empty collection yields null, which the base export treats as nothing to
            // write, so no empty file is produced.
            if (dataToExport == null || !dataToExport.Any())
            {
                return Task.FromResult<ParkingOccupanciesXml>(null);
            }

            // One XML entry per statistic, copied field by field; ToList materializes the entries
            // before the document is built.
            var parkingOccupancies = dataToExport.Select(stat => new ParkingOccupancyXml
            {
                ParkingZoneName = stat.Name,
                ParkingZoneId = stat.Id,
                Capacity = stat.Capacity,
                Vehicles = stat.VehiclesTotal,
                Violations = stat.VehiclesWithInLotViolation,
                EnforcedVehicles = stat.VehiclesEnforced,
                TimestampUtc = stat.TimestampUtc
            }).ToList();

            // The proxy's owning role supplies the ID and name stamped on the document.
            var role = Proxy.GetOwningRole();

            return Task.FromResult(new ParkingOccupanciesXml
            {
                RoleId = role.EntityGuid,
                RoleName = role.Name,
                ParkingOccupancies = parkingOccupancies
            });
        }
    }
}
