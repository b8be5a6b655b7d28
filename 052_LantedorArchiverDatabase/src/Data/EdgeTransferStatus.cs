// Written from its reader in 051 (ArchiveTransferManager's edge transfer state): one row of the
// EdgeTransferStatus table, as EdgeTransferStatusCriteria selects it ([EdgeTransferStatus].*).
using System;
using System.Data;
using System.Runtime.Serialization;
using Lantedor.Network;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Read-only view of one transfer state row for a source and transfer group, carried over data
    /// contracts; only Fill sets its values.
    /// </summary>
    [DataContract]
    public sealed class EdgeTransferStatus : ArchiverData
    {
        [DataMember]
        public int SourceNo { get; private set; }

        [DataMember]
        public Guid TransferGroupId { get; private set; }

        [DataMember]
        public DateTime? TransferStart { get; private set; }

        [DataMember]
        public DateTime? TransferEnd { get; private set; }

        [DataMember]
        public DateTime? NextTransfer { get; private set; }

        [DataMember]
        public string Result { get; private set; }

        [DataMember]
        public string Details { get; private set; }

        [DataMember]
        public BitRate TransferRate { get; private set; }

        [DataMember]
        public long TransferedBytes { get; private set; }

        [DataMember]
        public float Progress { get; private set; }

        /// <summary>
        /// The error flag stops code from calling this constructor directly, while creation by
        /// reflection, as the reader does, still works.
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public EdgeTransferStatus() {}

        /// <summary>
        /// Columns are read by name, so their order does not matter; a NULL rate, byte count or
        /// progress reads as 0, and a NULL Result or Details reads as null.
        /// </summary>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            RowNo = Convert.ToInt32(record["No"]);
            SourceNo = Convert.ToInt32(record["SourceNo"]);
            TransferGroupId = (Guid)record["TransferGroupId"];
            TransferStart = ReadTime(record, "TransferStart");
            TransferEnd = ReadTime(record, "TransferEnd");
            NextTransfer = ReadTime(record, "NextTransfer");
            Result = record["Result"] as string;
            Details = record["Details"] as string;
            TransferRate = BitRate.FromBitsPerSecond(record["TransferRate"] is DBNull ? 0 : Convert.ToDouble(record["TransferRate"]));
            TransferedBytes = record["TransferedBytes"] is DBNull ? 0 : Convert.ToInt64(record["TransferedBytes"]);
            Progress = record["Progress"] is DBNull ? 0 : Convert.ToSingle(record["Progress"]);
        }

        /// <summary>
        /// The stored time is only marked as UTC, not converted, so the column must hold UTC
        /// values; NULL gives no time.
        /// </summary>
        private static DateTime? ReadTime(IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? (DateTime?)null : DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
        }
    }
}
