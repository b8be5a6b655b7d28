using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Exports
{
    /// <summary>
    /// IParkingDataExporter
    /// </summary>
    public interface IParkingDataExporter<T>
    {
        /// <summary>
        /// Gets a value indicating whether the export is active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets the exporter's export folder location.
        /// </summary>
        string ExportFolder { get; }

        /// <summary>
        /// Exports that asynchronous.
        /// </summary>
        /// <param name="dataToExport">The data to export.</param>
        Task ExportAsync(T dataToExport);
    }
}
