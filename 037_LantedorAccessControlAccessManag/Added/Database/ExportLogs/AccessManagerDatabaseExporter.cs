
namespace Lantedor.AccessControl.AccessManager.Database.ExportLogs
{
    /// <summary>Exports the role's activity log from its database.</summary>
    public class AccessManagerDatabaseExporter
    {
    }
}
