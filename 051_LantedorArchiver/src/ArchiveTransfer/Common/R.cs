/*
 * Holds the fixed message texts used when logging or reporting the stages of an archive transfer.
 * Each value is const, so it is copied at compile time into every assembly that uses it, and a
 * changed text takes effect there only after that code is rebuilt.
 */
namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    public static class R
    {
        public const string ScheduleNextTransfer = "Scheduling next transfer";
        public const string SelectArchiveToTransfer = "Selecting archive to transfer"; 

        public const string TransferArchive = "Transferring archive";
        public const string UpdateLastSuccessfullTransfer = "Saving last successfull transfer timestamp"; 
        public const string TransferCancelled = "Transfer was cancelled!";
        public const string WaitForTrigger = "Waiting for transfer to trigger"; 
        public const string TransferCompleted = "Transfer has completed"; 
        public const string TransferNotCompleted = "Transfer has NOT completed";
        
        public const string ReleaseTrigger = "Releasing trigger"; 
        public const string ReleaseInvalidState = "Release => Invalid state";
        public const string ResetSchedulingTime = "Resetting scheduling time";
        
        public const string GotoNextArchiveAsync = "Going to next archive";
        public const string GotoNextSubTransfer = "Going to next sub-archive";
        /// <summary>
        /// A composite format string: callers pass three arguments, which fill {0}, {1} and {2} in
        /// that order, and with fewer arguments string.Format throws a FormatException.
        /// </summary>
        public const string StartExport = "Starting import. ElementaryId={0}, StartTime={1}, EndTime={2}";
        public const string ImportStarted = "Import started";
        public const string ImportEnded = "Import ended";
        public const string SafeEndContinuationException = "Exception occurred during asynchronous operation...";
        /// <summary>
        /// Expects three format arguments: result, message and exception.
        /// </summary>
        public const string OnExportEnded = "Received notification that import has ended. Result={0}, Message={1}, Exception={2}";
        public const string OnExportStarted = "Received notification that import has started";
        /// <summary>
        /// Expects three format arguments, in this order: percentage completed, bitrate in kb/s and
        /// data transferred in MB.
        /// </summary>
        public const string OnStatisticsReceived = "Received import stats: {0}% completed (bitrate: {1} kb/s, DataTransfered:{2}MB)";
        public const string ExceptionOnTransfer = "Exception occurred while transferring archive...";
        public const string ExceptionOnSavingResult = "Exception occurred while saving transfer result...";
        public const string TransferFailed = "Archive tranfer failed...";
        public const string ExceptionOnRetry = "Exception occurred while evaluating retry strategy...";
        /// <summary>
        /// Single placeholder {0} for the state being entered.
        /// </summary>
        public const string ChangingState = "Changing state to {0}...";
        /// <summary>
        /// Single placeholder for the import result.
        /// </summary>
        public const string ArchiveImportResult = "Archive import completed. Result: {0}";
        public const string AbortedOnError = "Transfer aborted with error...";
        /// <summary>
        /// Single placeholder for the id of the unknown group.
        /// </summary>
        public const string UnknownCancelTransferGroup = "The specified transfer group to cancel is unknown. Id={0}";
        public const string TransferOnTimeout = "Transfer did not completed in expected timeframe. The transfer will be cancelled...";

        /// <summary>
        /// These two texts share the WaitForTriggerInternal prefix; the first marks the start of a
        /// wait and the second marks its end.
        /// </summary>
        public const string WaitForTriggerInternal = "WaitForTriggerInternal: Start waiting to trigger";
        public const string TriggerOccurred = "WaitForTriggerInternal: Trigger occurred";
        public const string RetryTransfer = "Retry transfer after last transfer failed";
        public const string DontRetryTransfer = "Last transfer failed. No retry.";
    }
}
