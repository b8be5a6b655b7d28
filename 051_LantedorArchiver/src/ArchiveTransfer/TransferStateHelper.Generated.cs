/*
 * Turns transfer group and source states into VideoTransferStateDataSet rows for this agent,
 * sending only what changed since a previous snapshot. Each group or source yields up to two rows,
 * one for status and one for progress. A row is skipped only when a previous item with the same
 * key compares equal on that part. The two-argument ToDataSet first writes every group through the
 * four-argument one, then adds rows for each group's sources. ToStringEx formats an edge transfer
 * encoder status for logging.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime;

using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.DataModel.DataSet;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Archiver.ArchiveTransfer
{
    public static class TransferStateHelper
    {
        public static VideoTransferStateDataSet ToDataSet(IEnumerable<TransferGroupState> groups, List<TransferGroupState> previousGroups, bool fOnlyActives, bool isForceUpdate)
        {
            VideoTransferStateDataSet dsTransferState = new VideoTransferStateDataSet();
            foreach (TransferGroupState groupState in groups)
            {
                // A group is skipped only when fOnlyActives is true, isForceUpdate is false and
                // the group is not active. For example, with fOnlyActives true and isForceUpdate
                // false, a Started group is written but an idle one is not.
                if (!(!isForceUpdate && fOnlyActives) || IsActive(groupState.Status))
                {
                    // True here means the row must be written. Each flag turns false only when a
                    // previous group with the same GroupId compares equal on that part. With null
                    // or empty previousGroups, every included group gets both rows.
                    bool fTransferStateEquals = true;
                    bool fTransferStateProgressEquals = true;

                    if (previousGroups != null && previousGroups.Count > 0)
                    {
                        // Find returns the first group with a matching GroupId; a group with no
                        // match is treated as new.
                        TransferGroupState previousGroupState = previousGroups.Find(x => x.GroupId == groupState.GroupId);
                        if (previousGroupState != null)
                        {
                            if ( groupState.AreTransferStateEquals(previousGroupState) )
                                fTransferStateEquals = false;

                            if ( groupState.AreTransferStateProgressEquals(previousGroupState) )
                                fTransferStateProgressEquals = false;
                        }
                    }

                    if (fTransferStateEquals)
                    {
                        // Every row is tagged with the global agent id, and string.Empty fills one
                        // column that no group field supplies.
                        dsTransferState.TransferGroupState.AddTransferGroupStateRow(GlobalArchiveTransferContext.AgentId, groupState.GroupId, groupState.GroupName, (int)groupState.Type,(int)groupState.Status, groupState.LastTransferStart, groupState.LastTransferEnd, groupState.NextTransferStart,
                                                                                    (int)groupState.LastTransferStatus, string.Empty, groupState.RequestingUser);
                    }
                    if (fTransferStateProgressEquals)
                    {
                        // The bitrate is stored as bits per second, narrowed to float.
                        dsTransferState.TransferGroupStateProgress.AddTransferGroupStateProgressRow(GlobalArchiveTransferContext.AgentId, groupState.GroupId, 
                                                                                                    groupState.Progression, (float)groupState.Bitrate.BitsPerSecond, groupState.TransferedDataSize);
                    }
                }
            }
            return dsTransferState;
        }

        // IsActive
        public static bool IsActive(TransferStateStatus status)
        {
            // Only Started and Aborting count as active, so every other status is dropped when
            // only active groups are requested.
            return status == TransferStateStatus.Started || status == TransferStateStatus.Aborting;
        }

        public static VideoTransferStateDataSet ToDataSet(IEnumerable<TransferGroupState> transferGroups, List<TransferGroupState> previousGroups)
        {
            // Passing fOnlyActives false and isForceUpdate true includes every group, still
            // compared against previousGroups, before the source rows are added.
            VideoTransferStateDataSet dsTransferState = ToDataSet(transferGroups, previousGroups, false, true);

            foreach (TransferGroupState group in transferGroups)
            {
                // Same lookup as for groups. A null result means every source of this group is new
                // and gets both rows.
                TransferGroupState previousGroupState = (previousGroups == null || previousGroups.Count == 0) ? null : previousGroups.Find(x => x.GroupId == group.GroupId);

                // TransferSourceState list
                foreach (TransferSourceState sourceState in group.TransferSourceStates)
                {
                    bool fTransferStateEquals = true;
                    bool fTransferStateProgressEquals = true;

                    if (previousGroupState != null)
                    {
                        // Sources are matched by Collection, not by Id, so a source whose
                        // collection changed counts as new.
                        TransferSourceState previousSourceState = previousGroupState.TransferSourceStates.Find(x => x.Collection == sourceState.Collection);
                        if (previousSourceState != null)
                        {
                            if (sourceState.AreTransferStateEquals(previousSourceState))
                                fTransferStateEquals = false;

                            if (sourceState.AreTransferStateProgressEquals(previousSourceState))
                                fTransferStateProgressEquals = false;
                        }
                    }

                    if (fTransferStateEquals)
                    {
                        // In both the status row and the progress row, the collection Guid is
                        // stored after CameraHelper.TransformEncoderGuid with a fixed encoder type
                        // value. Null strings become string.Empty before the row is added.
                        dsTransferState.TransferItemState.AddTransferItemStateRow(GlobalArchiveTransferContext.AgentId, group.GroupId,
                            sourceState.Id, CameraHelper.TransformEncoderGuid(sourceState.Collection, (CameraHelper.VideoEncoderGuidTypes)0xBABE), sourceState.TransferGuid,
                            sourceState.CameraName ?? string.Empty, sourceState.CurrentFile ?? string.Empty,
                            (int)sourceState.Status, sourceState.LastTransferStart, sourceState.LastTransferEnd,
                            (int)sourceState.LastTransferStatus, sourceState.ErrorCode,
                            sourceState.ErrorDetails ?? string.Empty, sourceState.LastCreatedFiles ?? string.Empty, string.Empty);
                    }

                    if (fTransferStateProgressEquals)
                    {
                        dsTransferState.TransferItemStateProgress.AddTransferItemStateProgressRow(
                            GlobalArchiveTransferContext.AgentId, group.GroupId, 
                            CameraHelper.TransformEncoderGuid(sourceState.Collection, (CameraHelper.VideoEncoderGuidTypes)0xBABE), sourceState.TransferGuid,
                            sourceState.Progression, (float)sourceState.Bitrate.BitsPerSecond, sourceState.TransferedDataSize);
                    }
                }
            }
            return dsTransferState;
        }


        /// <summary>
        /// Status and Details are used directly as array indexes, so a value below zero or past the
        /// end of the array throws IndexOutOfRangeException. Times print in the round-trip "o"
        /// format, and the parts are joined by commas.
        /// </summary>
        public static string ToStringEx(this IEdgeTransferEncoderStatus edgeStatus)
        {
            // Values copied from _EDGETRANSFERSTATUS.generated.h
            string[] statuses = { "NOVIDEO", "PENDING", "STARTED", "COMPLETED", "INCOMPLETE", "FAILED", "NOSEQUENCE", "INITIALIZING", "IDLE" };
            string[] details = { "NONE", "RETRY", "INTERRUPTED", "FORCESTOP", "BUILDING", "RECV_FAILURE", "NOVIDEO", "NOSEQUENCE", "INCOMPLETE_LASTSEQ", "SEQRECV_FAILURE", "ERROR_WRITING_TO_DISK", "ERROR_WRITING_TO_DB", "UNKNOWN_ARCHIVE_FILE_ERROR", "DEVICE_UNAVAILABLE" };

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Encoder {0}", edgeStatus.Encoder);
            sb.Append(", ");
            sb.AppendFormat("Status = {0} Details={1}", statuses[edgeStatus.Status], details[edgeStatus.Details]);
            sb.Append(", ");

            sb.AppendFormat("Last transfered frame = {0}", edgeStatus.LastTransferedFrame.ToString("o"));
            sb.Append(", ");

            sb.AppendFormat("Last transfer start = {0}", edgeStatus.LastTransferStart.ToString("o"));
            sb.Append(", ");

            sb.AppendFormat("Last transfer end = {0}", edgeStatus.LastTransferEnd.ToString("o"));
            sb.Append(", ");

            sb.AppendFormat("Next transfer start = {0}", edgeStatus.NextTransferStart.ToString("o"));
            sb.Append(", ");

            sb.AppendFormat("Last download attempt = {0}", edgeStatus.LastDownloadAttempt.ToString("o"));
            sb.Append(", ");

            sb.AppendFormat("Group = {0}", edgeStatus.Group);

            return sb.ToString();
        }

    }
}
