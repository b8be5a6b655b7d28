/*
 * Immutable description of which parking exports run, whether vehicle images are included and the
 * target folder. It is built either from explicit values or from ParkingManagementSettings. Value
 * equality over all three fields lets ConfigurationManager skip change events when settings reload
 * unchanged. IsExportActive lets callers test one or more export flags at once.
 */
using Lantedor.LicensePlateManagement.BusinessObjects.Role;

namespace Lantedor.ParkingManagement.Configuration
{
    /// <summary>
    /// Configuration for parking exports.
    /// </summary>
    public class ParkingExportConfiguration
    {
        /// <summary>
        /// The folder to export all files to.
        /// </summary>
        public string ExportFolder { get; }

        /// <summary>
        /// Controls whether high res images are exported.
        /// </summary>
        public bool ExportVehicleImages { get; }

        /// <summary>
        /// The export type configuration.
        /// </summary>
        public ParkingExportType ExportType { get; }

        /// <summary>
        /// Default constructor for configuration.
        /// </summary>
        public ParkingExportConfiguration()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ParkingExportConfiguration(ParkingExportType exportTypes, bool exportVehicleImages, string exportFolder)
        {
            ExportType = exportTypes;
            ExportVehicleImages = exportVehicleImages;
            ExportFolder = exportFolder;
        }

        /// <summary>
        /// Constructor built from role settings.
        /// </summary>
        public ParkingExportConfiguration(ParkingManagementSettings parkingSettings)
        {
            // A null settings object throws NullReferenceException, with the parameter name as its
            // message.
            if (parkingSettings == null)
            {
                throw new System.NullReferenceException(nameof(parkingSettings));
            }

            // Each enabled boolean adds its flag by bitwise OR. For example, ExportOccupancy and
            // ExportCompletedSessions true with ExportViolations false give Occupancy |
            // SessionCompleted.
            ExportType = (parkingSettings.ExportOccupancy ? ParkingExportType.Occupancy : ParkingExportType.None) |
                (parkingSettings.ExportViolations ? ParkingExportType.Violations : ParkingExportType.None) |
                (parkingSettings.ExportCompletedSessions ? ParkingExportType.SessionCompleted : ParkingExportType.None);
            ExportVehicleImages = parkingSettings.ExportVehicleImages;
            ExportFolder = parkingSettings.ExportFolder;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ParkingExportConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing, even in a
            // checked build context.
            unchecked
            {
                var hashCode = ExportVehicleImages.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)ExportType;
                // A null folder contributes 0, so hashing never dereferences it. This matches
                // Equals, where two null folders are equal.
                hashCode = (hashCode * 397) ^ (ExportFolder != null ? ExportFolder.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Check if the supplied export type is active.
        /// </summary>
        public bool IsExportActive(ParkingExportType exportType)
        {
            // Returns true only when every bit in exportType is set. With ExportType = Occupancy |
            // Violations, asking for Occupancy returns true, but asking for Occupancy |
            // SessionCompleted returns false.
            return (ExportType & exportType) == exportType;
        }
        public override string ToString()
        {
            // A null folder prints as "None".
            return
                $"ActiveExports={ExportType} ExportHighResImages={ExportVehicleImages} ExportFolder={ExportFolder ?? "None"}";
        }

        protected bool Equals(ParkingExportConfiguration other)
        {
            // The static string.Equals is ordinal and accepts nulls, so two null folders compare
            // equal.
            return ExportVehicleImages == other.ExportVehicleImages && ExportType == other.ExportType &&
                   string.Equals(ExportFolder, other.ExportFolder);
        }
    }
}
