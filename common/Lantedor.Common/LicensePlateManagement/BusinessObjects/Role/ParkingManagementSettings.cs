// Written from its callers in 045 (the parking module's part of the LPR role's configuration).
using System;

namespace Lantedor.LicensePlateManagement.BusinessObjects.Role
{
    [Serializable]
    public class ParkingManagementSettings
    {
        /// <summary>The pay-by-plate sync server.</summary>
        public string Host { get; set; }
        public int Port { get; set; }
        /// <summary>The most characters an exit plate may differ by from an entry plate and still match it.</summary>
        public int MatchToleranceThreshold { get; set; }
        /// <summary>Percent of a zone's capacity that raises the capacity event.</summary>
        public int CapacityThreshold { get; set; } = 100;
        public bool ExportOccupancy { get; set; }
        public bool ExportViolations { get; set; }
        public bool ExportCompletedSessions { get; set; }
        public bool ExportVehicleImages { get; set; }
        public string ExportFolder { get; set; }
    }
}
