using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Lantedor.Data.BulkTable;
using Lantedor.Sentinel.Common.Archive.Enumerations;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// TransferResult represent the last action taken in the Database module for a particular collection.
    /// </summary>
    [DataContract]
    public sealed class TransferResult : WritableArchiverData
    {
        /// <summary>
        /// Gets the TransferId corresponding to ArchiveTransfer.Id
        /// </summary>
        [DataMember]
        public Guid TransferGroupId { get; private set; }

        /// <summary>
        /// Gets the unique Id of the collection for which this transfer Result apply
        /// </summary>
        [DataMember]
        public Guid CollectionId { get; private set; }

        /// <summary>
        /// Gets the type of the transfer result (See <see cref="TransferResultType"/>)
        /// </summary>
        [DataMember]
        public int TransferType { get; private set; }

        /// <summary>
        /// Gets the creation date of this transfer result
        /// </summary>
        [DataMember]
        public DateTime CreatedTime { get; private set; }

        /// <summary>
        /// Gets or sets the starting time of the last (or currents) operation
        /// </summary>
        /// <remarks>If there is currently no start/end time for this action, they should be set to <see cref="DateTime.MinValue"/></remarks>
        [DataMember]
        public DateTime LastStartTime { get; set; }

        /// <summary>
        /// Gets or sets the ending time of the last (or currents) operation
        /// </summary>
        /// <remarks>If there is currently no start/end time for this action, they should be set to <see cref="DateTime.MinValue"/></remarks>
        [DataMember]
        public DateTime LastEndTime { get; set; }

        /// <summary>
        /// Gets or sets the result of the last (or current) operation (SEE module specifics. Succeeded, failed, ongoing, pending etc.)
        /// </summary>
        [DataMember]
        public int LastResult { get; set; }

        /// <summary>
        /// Gets or sets the error code associated with the last (or the current) operation
        /// </summary>
        [DataMember]
        public int LastErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the some information about the last (or the current) operation (usefull to debug a transfer when it goes wrong)
        /// </summary>
        [DataMember]
        public string Details { get; set; }

        /// <summary>
        /// This should only be used by ArchiverData.Instantiate. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public TransferResult() {}

        /// <summary>
        /// Initializes a new instance of TransferResult
        /// </summary>
        /// <param name="transferGroupId"></param>
        /// <param name="collectionId"></param>
        /// <param name="transferType"></param>
        /// <param name="lastStart">Starting time of the operation if any (otherwise set as <see cref="DateTime.MinValue"/></param>
        /// <param name="lastEnd">Ending time of the operation if any (otherwise set as <see cref="DateTime.MinValue"/></param>
        /// <param name="lastResult"></param>
        /// <param name="lastErrorCode"></param>
        /// <param name="details"></param>
        public TransferResult(Guid transferGroupId, Guid collectionId, int transferType, DateTime lastStart, DateTime lastEnd, int lastResult, int lastErrorCode, string details = null)
        {
            // CreatedTime is always taken from the current UTC clock and cannot be passed in. A
            // null Details is sent to the database as an empty string.
            TransferGroupId = transferGroupId;
            CollectionId = collectionId;
            TransferType = transferType;
            CreatedTime = DateTime.UtcNow;
            LastStartTime = lastStart;
            LastEndTime = lastEnd;
            LastResult = lastResult;
            LastErrorCode = lastErrorCode;
            Details = details;
        }

        /// <summary>
        /// Update some fields of the transfer result
        /// </summary>
        /// <param name="lastStart"></param>
        /// <param name="lastEnd"></param>
        /// <param name="lastResult"></param>
        /// <param name="lastErrorCode"></param>
        /// <param name="details"></param>
        public void UpdateResult(DateTime lastStart, DateTime lastEnd, int lastResult, int lastErrorCode, string details)
        {
            // Only the "last operation" fields change. Ids, TransferType and CreatedTime keep the
            // values they were created or read with.
            LastStartTime = lastStart;
            LastEndTime = lastEnd;
            LastResult = lastResult;
            LastErrorCode = lastErrorCode;
            Details = details;
        }

        /// <summary>
        /// Same split as TransferMarker: an inline IN list under 250 items, otherwise a session
        /// temp table created before and dropped after the delete.
        /// </summary>
        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            MultipleCommand command = new MultipleCommand();

            var itemList = items.OfType<TransferResult>().ToList();
            var sb = new StringBuilder();

            if (itemList.Count < 250)
            {
                sb.AppendLine(string.Format("DELETE FROM TransferResult WHERE [Id] In ({0})", string.Join(",", itemList.Select(x => x.RowNo))));
            }
            else
            {
                // The temp table is local to the session, so the pre action, delete and post
                // actions must run on the same connection.
                string bulkTableName = BulkTableCreator.GetUniqueName("#Temp");
                var bulkReader = new BulkTableInt32DataReader(itemList.Select(x => x.RowNo));
                var bulkProvider = new BulkTableInt32DataProvider(bulkReader, bulkTableName);

                // Order matters: create and fill, then delete, then drop the table and dispose the
                // reader.
                command.PreQueryActions.Add(sqlConnection => BulkTableCreator.CreateBulkTable(bulkProvider, sqlConnection, null));
                sb.AppendLine(string.Format("DELETE FROM TransferResult WHERE [Id] In (SELECT*FROM {0})", bulkTableName));
                command.PostQueryActions.Add(sqlConnection => BulkTableCreator.DropBulkTable(bulkProvider, sqlConnection, null));
                command.PostQueryActions.Add(sqlConnection => bulkReader.Dispose());
            }

            command.CommandText = sb.ToString();

            return command;
        }

        #region Overrides of ArchiverData

        protected override string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Only the exact value DateTime.MinValue means "no time" and is mapped to the SQL
            // minimum. Any other value below the SQL range fails the check below.
            DateTime lastStartTime = LastStartTime == DateTime.MinValue ? SqlDateTime.MinValue.Value : LastStartTime;
            DateTime lastEndTime = LastEndTime == DateTime.MinValue ? SqlDateTime.MinValue.Value : LastEndTime;
            // TransferType must be above TransferResultType.None, and all three times must fit the
            // SQL datetime range after mapping.
            if (TransferGroupId != Guid.Empty && CollectionId != Guid.Empty && TransferType > (int) TransferResultType.None && CreatedTime >= SqlDateTime.MinValue.Value && CreatedTime <= SqlDateTime.MaxValue.Value && lastStartTime >= SqlDateTime.MinValue.Value && lastStartTime <= SqlDateTime.MaxValue.Value && lastEndTime >= SqlDateTime.MinValue.Value && lastEndTime <= SqlDateTime.MaxValue.Value)
            {
                // Single quotes in Details are doubled so the string literal stays intact. For
                // example, can't is sent as N'can''t', and null is sent as N''.
                return string.Format("exec [InsertTransferResult] N'{{{0}}}', N'{{{1}}}', {2}, '{3}', '{4}', '{5}', {6}, {7}, N'{8}'", TransferGroupId, CollectionId, TransferType, SqlDataHelper.ToStringSql(CreatedTime), SqlDataHelper.ToStringSql(lastStartTime), SqlDataHelper.ToStringSql(lastEndTime), LastResult, LastErrorCode, (Details ?? string.Empty).Replace("'", "''"));
            }
            throw new InvalidDataException("Cannot build Insert command (invalid data) :" + ToString());
        }

        protected override SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return null;
        }

        protected override string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            DateTime lastStartTime = LastStartTime == DateTime.MinValue ? SqlDateTime.MinValue.Value : LastStartTime;
            DateTime lastEndTime = LastEndTime == DateTime.MinValue ? SqlDateTime.MinValue.Value : LastEndTime;
            // Relies on IsValid, which requires RowNo to be set. The mapped times are used only
            // for the command text.
            if (IsValid())
            {
                // TransferType and CreatedTime are rewritten on update, but TransferGroupId and
                // CollectionId are not.
                return string.Format("exec [UpdateTransferResult] {0}, {1}, '{2}', '{3}', '{4}', {5}, {6}, N'{7}'", RowNo, TransferType, SqlDataHelper.ToStringSql(CreatedTime), SqlDataHelper.ToStringSql(lastStartTime), SqlDataHelper.ToStringSql(lastEndTime), LastResult, LastErrorCode, (Details ?? string.Empty).Replace("'", "''"));
            }
            throw new InvalidDataException("Cannot build Update command (invalid data) :" + ToString());
        }

        protected override SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return null;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="tr"/> parameter;otherwise, false.
        /// </returns>
        /// <remarks>The only way to know if a current TransferResult for a collection is the same as a newer TransferResult is if everything in them is the same. If there is one difference, then it should be written in the database because it is significant.</remarks>
        public bool Equals(TransferResult tr)
        {
            // Times allow a 5 ms difference to absorb SQL datetime rounding. Details is compared
            // exactly, so null and an empty string are different.
            return tr != null && CollectionId == tr.CollectionId &&
                TransferGroupId == tr.TransferGroupId &&
                TransferType == tr.TransferType &&
                CreatedTime.Subtract(tr.CreatedTime).Duration().TotalMilliseconds < 5 &&
                LastStartTime.Subtract(tr.LastStartTime).Duration().TotalMilliseconds < 5 &&
                LastEndTime.Subtract(tr.LastEndTime).Duration().TotalMilliseconds < 5 &&
                LastResult == tr.LastResult &&
                LastErrorCode == tr.LastErrorCode &&
                Details == tr.Details;
        }

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(Object obj)
		{
		    return Equals(obj as TransferResult);
		}

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 29) + TransferGroupId.GetHashCode();
            hash = (hash * 29) + CollectionId.GetHashCode();
            hash = (hash * 29) + TransferType.GetHashCode();
            hash = (hash * 29) + CreatedTime.GetHashCode();
            hash = (hash * 29) + LastStartTime.GetHashCode();
            hash = (hash * 29) + LastEndTime.GetHashCode();
            hash = (hash * 29) + LastResult.GetHashCode();
            hash = (hash * 29) + LastErrorCode.GetHashCode();
            // A null Details contributes 0 instead of throwing.
            hash = (hash * 29) + (Details != null ? Details.GetHashCode() : 0);

            return hash;
        }

        public override bool IsValid()
        {
            // RowNo of -1 marks an object not yet read from or written to the database.
            return
                RowNo != -1 &&
                TransferGroupId != Guid.Empty &&
                CollectionId != Guid.Empty &&
                TransferType > (int) TransferResultType.None &&
                CreatedTime >= SqlDateTime.MinValue.Value &&
                CreatedTime <= SqlDateTime.MaxValue.Value &&
                LastStartTime <= SqlDateTime.MaxValue.Value &&
                LastEndTime <= SqlDateTime.MaxValue.Value;
        }

        /// <summary>
        /// Returns a human readable string with the information contained in this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("No:{0} TransferGroup:{1} CollId:{2} Type:{3} Created:{4} LastStart:{5} LastEnd:{6} LastResult:{7} LastError:{8} Details:{9}", RowNo, TransferGroupId, CollectionId, TransferType, CreatedTime, LastStartTime, LastEndTime, LastResult, LastErrorCode, Details);
        }

        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Expects columns in order: Id (64-bit, cast to int), group, collection, type,
            // created, start, end, result, error code, details.
            RowNo = (int) record.GetInt64(0);
            TransferGroupId = record.GetGuid(1);
            CollectionId = record.GetGuid(2);
            TransferType = record.GetInt32(3);
            CreatedTime = record.GetDateTime(4);
            var startTimeStamp = record.GetDateTime(5);
            // Reverses the write mapping: the SQL minimum comes back as DateTime.MinValue, meaning
            // "no time". CreatedTime is not mapped.
            LastStartTime = startTimeStamp == SqlDateTime.MinValue.Value ? DateTime.MinValue : startTimeStamp;
            var endTimeStamp = record.GetDateTime(6);
            LastEndTime = endTimeStamp == SqlDateTime.MinValue.Value ? DateTime.MinValue : endTimeStamp;
            LastResult = record.GetInt32(7);
            LastErrorCode = record.GetInt32(8);
            Details = record.GetString(9);
        }
        #endregion
    }
}
