/*
 * Lists the protection states a file can have; Unknown is zero, so it is the default value of the
 * enum.
 */
namespace Lantedor.Archiver.Database.Data
{
    public enum FileProtectionStatus
    {
        Unknown = 0,
        Unprotected = 0x1,
        Protected = 0x2,
        ProtectedByAlarm = 0x3,
        UnprotectionPending = 4,
        UnprotectedOutsideRetention = 0x5,
    }
}
