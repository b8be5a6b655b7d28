/*
 * States an export module reports, from offline through errors to operational.
 */
namespace Lantedor.ParkingManagement.Exports
{
    public enum ExportStatus
    {
        Offline,
        InitializationError,
        ExportError,
        Operational
    }
}
