// The access-control large images, known by name as the report tasks of 040 name them ([Report] large images).
// Images is a namespace here: the files import it (using Lantedor.AccessControl.Resources.Images) and name its enums.
namespace Lantedor.AccessControl.Resources.Images
{
    public enum LargeImage
    {
        None = 0,
        ACReportsCategory,
        AccessTroubleshooter,
        AreaActivity,
        AreaPresence,
        AssetActivity,
        AssetInventory,
        CardholderActivityReport,
        CardholderManagementReport,
        CardholderStatus,
        CredentialActivityReport,
        CredentialManager,
        CredentialRequestHistory,
        CredentialStatusReport,
        DoorBlue,
        Elevator,
        ReportsPersonDetails,
        TimeAttendanceReport,
        VisitorReport_32,
        TaskActivityReports,
    }
}
