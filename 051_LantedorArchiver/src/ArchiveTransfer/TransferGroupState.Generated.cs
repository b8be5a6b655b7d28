/*
 * Holds the live status and progress of one transfer group together with the states of its
 * sources. The identity fields are fixed at construction, while status, times and progress are set
 * from outside. The two comparison methods split the slow-changing status from the fast-changing
 * progress, so a caller can tell which part changed since a previous snapshot.
 */
using System;
using System.Collections.Generic;

using Lantedor;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.DataModel.DataSet;


namespace Lantedor.Archiver.ArchiveTransfer
{
    // DA Status for a Archive Group
    public class TransferGroupState
    {
        /// <summary>
        /// Readonly only fixes the list reference; its contents can change freely, and neither
        /// comparison method looks at them.
        /// </summary>
        public readonly List<TransferSourceState> TransferSourceStates = new List<TransferSourceState>();

        // Access
        public Guid GroupId { get; private set; }
        public string GroupName { get; private set; }
        public Lantedor.Archiver.Entities.TransferGroup.Type Type { get; private set; }
        public Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus Status { get; set; }
        public DateTime LastTransferStart { get; set; }
        public DateTime LastTransferEnd { get; set; }
        public DateTime NextTransferStart { get; set; }
        public float Progression { get; set; }
        public Lantedor.Network.BitRate Bitrate { get; set; }
        public Int64 TransferedDataSize { get; set; }
        public Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus LastTransferStatus { get; set; }



        public Guid RequestingUser { get; set; }


        public TransferGroupState(Guid groupId, string groupName, Lantedor.Archiver.Entities.TransferGroup.Type type)
        {
            GroupId = groupId;
            GroupName = groupName;
            Type = type;
        }

        // ToString
        public override string ToString()
        {
            // The source states follow the group line, each after a newline-dash separator.
            string res = string.Format("Id:{0} Name:{1} Type:{2} Status:{3} LastStart:{4} LastEnd:{5} NextStart:{6} Progress:{7} Bitrate:{8} DataSize:{9} LastStatus:{10}",
                GroupId, GroupName, Type, Status, LastTransferStart, LastTransferEnd, NextTransferStart, Progression, Bitrate, TransferedDataSize, LastTransferStatus)
                + "\n - " + TransferSourceStates.StringJoin("\n - ");

            return res;
        }

        // AreTransferStateEquals
        public bool AreTransferStateEquals(TransferGroupState newObj)
        {
            // Compares identity, status, schedule times, requesting user and last status, but not
            // progress, bitrate or data size. A null argument throws NullReferenceException.
            if (GroupId != newObj.GroupId || GroupName != newObj.GroupName || Type != newObj.Type
              || Status != newObj.Status
              || LastTransferStart != newObj.LastTransferStart || LastTransferEnd != newObj.LastTransferEnd || NextTransferStart != newObj.NextTransferStart

              || RequestingUser != newObj.RequestingUser
              || LastTransferStatus != newObj.LastTransferStatus)
            {
                return false;
            }
            return true;
        }


        public bool AreTransferStateProgressEquals(TransferGroupState newObj)
        {
            // Checks exactly the fields AreTransferStateEquals leaves out; Progression is compared
            // as an exact float, so any change counts.
            if (Bitrate != newObj.Bitrate || Progression != newObj.Progression || TransferedDataSize != newObj.TransferedDataSize)
            {
                return false;
            }
            return true;
        }
    }

}
