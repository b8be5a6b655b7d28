// The archiver's resource string numbers (TLanguage.GetString((int)Strings.X)), written from their
// callers in 051 (the transfers' health messages). The translations are not in the checkout.
namespace Lantedor.Sentinel.Resources
{
    /// <summary>
    /// Members after ArchiveConsolidationCameraOk each take the previous number plus one, so NoName
    /// ends up as 33. Inserting, removing or reordering a member before NoName shifts every later
    /// number, and the (int) cast callers use would then read a different string.
    /// </summary>
    public enum Strings
    {
        /// <summary>
        /// The run starts at 1 rather than 0, so default(Strings) has the value 0, which names no
        /// member here.
        /// </summary>
        ArchiveConsolidationCameraOk = 1,
        ArchiveConsolidationFailed,
        ArchiveConsolidationOk,
        ArchiveConsolidationSomeConsolidationFailed,
        ArchiveConsolidationStopped,
        HealthErrorEdgeArchiving,
        HealthErrorEdgeArchivingStopped,
        HealthMessageArchiveConsolidationDeviceFailedNoPathAvailable,
        HealthMessageArchiveConsolidationDeviceFailedNotEnoughSpace,
        HealthMessageArchiveConsolidationNoPathAvailable,
        HealthMessageArchiveConsolidationNotEnoughSpace,
        HealthMessageBackupDeviceFailedNoPathAvailable,
        HealthMessageBackupFailed,
        HealthMessageBackupFailedNotEnoughSpace,
        HealthMessageBackupNoPathAvailable,
        HealthMessageBackupNotEnoughSpace,
        HealthMessageBackupOk,
        HealthMessageDeleteOldestEnabled,
        HealthMessageEdgeArchivedOk,
        HealthMessageEdgeDeviceFailedNoPathAvailable,
        HealthMessageEdgeDeviceFailedNotEnoughSpace,
        HealthMessageEncoderNoPathAvailable,
        HealthMessageEncoderNotEnoughSpace,
        HealthMessageGroupBackedUpOk,
        HealthMessageSomeBackupFailed,
        HealthMessageSomeTrickledArchiveFailed,
        HealthMessageSomeUnitTrickledArchiveFailed,
        HealthMessageTrickledArchiveFailed,
        HealthMessageTrickledArchiveOk,
        HealthMessageUnitArchivedOk,
        HealthMessageUnitTrickledArchiveFailed,
        HealthMessageUnitTrickledArchiveOk,
        /// <summary>
        /// NoName closes the consecutive run. Cancel restarts the count at 1000, and
        /// LgCardholderPicturePage follows it as 1001, so the two ranges stay apart while the run
        /// above stays under 1000.
        /// </summary>
        NoName,
        // Named by 054.
        Cancel = 1000,
        // Named by 039 (the cardholder picture tab's title): a name only.
        LgCardholderPicturePage,
    }
}
