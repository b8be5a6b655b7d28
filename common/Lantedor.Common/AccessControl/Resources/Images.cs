// The access-control images, known by name as the report tasks of 040 name them ([Report] large images).
// Like the platform's catalogue (Lantedor.Sentinel.Common.Enumerations.Images), a static class of nested enums.
namespace Lantedor.AccessControl.Resources
{
    public static class Images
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
        }
    }
}
