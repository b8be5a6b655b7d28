using System;
using Lantedor.Media.Export;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Holds the results of Archiver transfer.
    /// </summary>
    public class ArchiveTransferResult
    {
        #region Public Properties
        /// <summary>
        /// The ArchiveTransfer result code (enumerated TransferResultCode).
        /// </summary>
        public TransferResultCode Code { get; set; }

        /// <summary>
        /// Description of the result.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Time archive transfer completed, in UTC.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// When known, estimate of import time marker, in UTC.
        /// </summary>
        public DateTime ImportTimeMarker { get; set; }

        /// <summary>
        /// The backup's exception message if any, or empty string.
        /// </summary>
        public string Exception { get; set; }

        /// <summary>
        /// Time archive transfer started, in UTC.
        /// </summary>
        public DateTime StartedTime { get; set; }

        /// <summary>
        /// Property that returns true when we should consider the ArchiveTransferResult a success false otherwise
        /// </summary>
        public bool Succeeded { get { return Code == TransferResultCode.Success || (IgnoreSoftFailure && (Code == TransferResultCode.StreamBackedUp || Code == TransferResultCode.NoStreamFound)); } }
        /// <summary>
        /// By default some type of transfer won't count NoStreamFound or StreamBackedUp as a failed transfer. If IgnoreSoftFailure is false, those results are considered failures instead
        /// </summary>
        public bool IgnoreSoftFailure { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ArchiveTransferResult(TransferResultCode code, string exception = "", bool ignoreSoftFailure = true, bool retry = false)
            : this(code, exception, DateTime.MinValue, ignoreSoftFailure)
        {
            Retry = retry;
        }

        /// <summary>Whether the transfer is to be tried again (a restore's caller sets it).</summary>
        public bool Retry { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ArchiveTransferResult(TransferResultCode code, string exception, DateTime importTimeMarker, bool ignoreSoftFailure = true)
        {
            // EndTime is stamped when the result is built, not when StartedTime is set, so
            // ToString's duration depends on StartedTime being assigned by the caller.
            EndTime = GlobalArchiveTransferContext.Now();
            Code = code;
            Exception = exception;
            ImportTimeMarker = importTimeMarker;
            IgnoreSoftFailure = ignoreSoftFailure;
        }
        #endregion

        /// <summary>
        /// Sets the Transfer Code using an <see cref="ExportResult"/>
        /// </summary>
        /// <param name="result"></param>
        public void SetCodeFrom(ExportResult result)
        {
            // Any ExportResult value without a case below leaves the code as Failed.
            Code = TransferResultCode.Failed;
            switch (result)
            {
                case ExportResult.Success:
                    Code = TransferResultCode.Success;
                    break;
                case ExportResult.Aborted:
                    Code = TransferResultCode.Cancelled;
                    break;
                case ExportResult.Skipped:
                    // A skipped export maps to StreamBackedUp, which Succeeded treats as success
                    // only while IgnoreSoftFailure is true.
                    Code = TransferResultCode.StreamBackedUp;
                    break;
                case ExportResult.NoFootage:
                    // NoFootage maps to NoStreamFound, the other soft failure that
                    // IgnoreSoftFailure can turn into a success.
                    Code = TransferResultCode.NoStreamFound;
                    break;
                case ExportResult.Locked:
                    Code = TransferResultCode.Locked;
                    break;
                case ExportResult.Unavailable:
                    Code = TransferResultCode.NoFileFoundOrUnavailable;
                    break;
                case ExportResult.Corrupt:
                    Code = TransferResultCode.CorruptedInput;
                    break;
                case ExportResult.Error:
                    Code = TransferResultCode.Failed;
                    break;
                case ExportResult.ImportFailedDiskFull:
                    Code = TransferResultCode.ImportFailedDiskFull;
                    break;
                case ExportResult.ArchivalFailedDiskFull:
                    Code = TransferResultCode.ArchivalFailedDiskFull;
                    break;
                case ExportResult.RestoreFailedDiskFull:
                    Code = TransferResultCode.RestoreFailedDiskFull;
                    break;
                case ExportResult.ImportFailedGuidExists:
                    Code = TransferResultCode.ImportFailedGuidExists;
                    break;
                case ExportResult.ArchivalFailedGuidExists:
                    Code = TransferResultCode.ArchivalFailedGuidExists;
                    break;
                case ExportResult.RestoreFailedGuidExists:
                    Code = TransferResultCode.RestoreFailedGuidExists;
                    break;
                case ExportResult.ImportFailedInputOutput:
                    Code = TransferResultCode.ImportFailedInputOutput;
                    break;
                case ExportResult.ArchivalFailedInputOutput:
                    Code = TransferResultCode.ArchivalFailedInputOutput;
                    break;
                case ExportResult.RestoreFailedInputOutput:
                    Code = TransferResultCode.RestoreFailedInputOutput;
                    break;
                case ExportResult.IncompleteImport:
                    Code = TransferResultCode.IncompleteImport;
                    break;
                case ExportResult.NoWriteAccessOnDestination:
                    Code = TransferResultCode.NoWriteAccessOnDestination;
                    break;
                case ExportResult.RestoreFailedDatabaseDestinationInServer:
                    Code = TransferResultCode.RestoreFailedDatabaseDestinationInServer;
                    break;
                case ExportResult.ImportFailedNullSource:
                    Code = TransferResultCode.ImportFailedNullSource;
                    break;
            }
        }

        /// <summary>
        /// Get the string representation of the ArchiveTransfer
        /// </summary>
        public override string ToString()
        {
            var result = new System.Text.StringBuilder();
            result.AppendFormat("Succeeded:          {0}\r\n", Succeeded);
            result.AppendFormat("Type:               {0}\r\n", Code);
            // The description line is written only when it is set, so the number of lines in the
            // output varies.
            if (!string.IsNullOrEmpty(Description))
            {
                result.AppendFormat("Description:        {0}\r\n", Description);
            }
            result.AppendFormat("TransferStartTime:          {0}\r\n", StartedTime);
            result.AppendFormat("TransferEndTime:            {0}\r\n", EndTime);
            result.AppendFormat("ImportTimeMarker:    {0}\r\n", ImportTimeMarker);
            // If StartedTime was never set it stays at DateTime.MinValue, and the duration becomes
            // the whole span since year 1.
            result.AppendFormat("Duration:                   {0} seconds", (EndTime - StartedTime).TotalSeconds);
            if (!string.IsNullOrEmpty(Exception))
            {
                // The exception text goes on its own lines after a header and is passed through
                // Tabify before it is appended.
                result.AppendFormat("\r\nException:\r\n{0}", Exception.Tabify());
            }
            return result.ToString();
        }
    }
}
