// The archive transfers' resource strings by name (TLanguage.GetString(ST.X, arguments)), written
// from their callers in 051. The translations are not in the checkout.
namespace Lantedor.Sentinel.Resources
{
    public static class ST
    {
        public const string ArchiveTransferAudioImportFailed = "ArchiveTransferAudioImportFailed";
        public const string ArchiveTransferCannotReadFile = "ArchiveTransferCannotReadFile";
        public const string ArchiveTransferDestinationCannotBeOpened = "ArchiveTransferDestinationCannotBeOpened";
        public const string ArchiveTransferFileCannotBeOpened = "ArchiveTransferFileCannotBeOpened";
        public const string ArchiveTransferFileDoesNotExist = "ArchiveTransferFileDoesNotExist";
        public const string ArchiveTransferNeedMoreSpaceOnDestination = "ArchiveTransferNeedMoreSpaceOnDestination";
        public const string ArchiveTransferNotEnoughSpaceOnDestination = "ArchiveTransferNotEnoughSpaceOnDestination";
        public const string FailedToCreateFileImporterService = "FailedToCreateFileImporterService";
        public const string UserCanceled = "UserCanceled";
    }
}
