// The resource ids 054 reads its texts by (TLanguage); the texts are not in the checkout and are not written here.
namespace Lantedor.Sentinel.Resources
{
    public enum StringId
    {
        DecryptionEndOfProcess,
        DecryptionInProgress,
        DecryptionKeyNotFoundExamineLogMessage,
        DecryptionMenuTitle,
        DrillDownGroups,
        DrillDownMaster,
        DrillDownRelatedVideoUnits,
        EncryptionEndOfProcess,
        EncryptionInProgress,
        EncryptionMenuTitle,
        MsgOperationStillInProgressCancelDecryption,
        MsgOperationStillInProgressCancelDecryptionBeforeLeaving,
        MsgOperationStillInProgressCancelEncryption,
        MsgOperationStillInProgressCancelEncryptionBeforeLeaving,
        No,
        OwnerRole,
        Yes,
    }
}
