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
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Represent the TransferMarker
    /// </summary>
    [DataContract]
    public sealed class TransferMarker : WritableArchiverData
    {
        /// <summary>
        /// Markers earlier than this bound mean "no marker". They are written as
        /// SqlDateTime.MinValue and read back as DateTime.MinValue. A SQL datetime cannot hold
        /// DateTime.MinValue itself. The 5 ms margin matches the tolerance used by Equals.
        /// </summary>
        static readonly DateTime LowerBoundDateTime = SqlDateTime.MinValue.Value.AddMilliseconds(5);

        /// <summary>
        /// Gets the UID corresponding to ArchiveTransfer.Id
        /// </summary>
        [DataMember]
        public Guid TransferGroupId { get; private set; }

        /// <summary>
        /// Gets the collection from which the media is copied from
        /// </summary>
        [DataMember]
        public Guid CollectionId { get; private set; }

        /// <summary>
        /// Gets the encoder that generated the data being transferred
        /// </summary>
        [DataMember]
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// Gets the usage of the data being transferred (see <see cref="StreamingType"/>)
        /// </summary>
        /// <remarks>This describes the RECORD mode being used with these archives</remarks>
        [DataMember]
        public Guid UsageId { get; private set; }

        /// <summary>
        /// Gets the origin of the data being transferred
        /// </summary>
        [DataMember]
        public Guid OriginId { get; private set; }

        /// <summary>
        /// Gets the media type of the data being transferred
        /// </summary>
        [DataMember]
        public Guid MediaTypeId { get; private set; }

        /// <summary>
        /// Gets the ID of the archive source that will be transferred
        /// </summary>
        [DataMember]
        public Guid ArchiveSourceId { get; private set; }

        /// <summary>
        /// Gets or sets the timestamp for the last record that was transferred. This is called a
        /// 'completion marker' because we can be confident that a transfer had completed up to this point.
        /// </summary>
        [DataMember]
        public DateTime CompletionMarker { get; set; }

        /// <summary>
        /// This should only be used by ArchiverData.Instantiate. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public TransferMarker() {}

        /// <summary>
        /// Initializes a new instance of TransferMarker
        /// </summary>
        /// <param name="transferGroupId"></param>
        /// <param name="collectionId"></param>
        /// <param name="encoderId"></param>
        /// <param name="usageId"></param>
        /// <param name="originId"></param>
        /// <param name="mediaTypeId"></param>
        /// <param name="archiveSourceId"></param>
        /// <param name="marker"></param>
        public TransferMarker(Guid transferGroupId, Guid collectionId, Guid encoderId, Guid usageId, Guid originId, Guid mediaTypeId, Guid archiveSourceId, DateTime marker)
        {
            // Nothing is validated here. Empty Guids or out-of-range markers are accepted and only
            // rejected when an insert or update command is built.
            TransferGroupId = transferGroupId;
            CollectionId = collectionId;
            EncoderId = encoderId;
            UsageId = usageId;
            OriginId = originId;
            MediaTypeId = mediaTypeId;
            ArchiveSourceId = archiveSourceId;
            CompletionMarker = marker;
        }

        /// <summary>
        /// Under 250 items, the row ids are inlined into an IN list. From 250 up, they are loaded
        /// into a session temp table on the same connection and the delete joins against it.
        /// </summary>
        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            MultipleCommand command = new MultipleCommand();

            // OfType drops items of other types and null entries without error, so the delete can
            // cover fewer rows than were passed.
            var itemList = items.OfType<TransferMarker>().ToList();
            var sb = new StringBuilder();

            if (itemList.Count < 250)
            {
                sb.AppendLine(string.Format("DELETE FROM TransferMarker WHERE [Id] In ({0})", string.Join(",", itemList.Select(x => x.RowNo))));
            }
            else
            {
                // The '#' prefix makes this a session-local temp table. The pre action, the delete
                // and the post actions must therefore share one connection, or the table is not
                // visible to the query.
                string bulkTableName = BulkTableCreator.GetUniqueName("#Temp");
                var bulkReader = new BulkTableInt32DataReader(itemList.Select(x => x.RowNo));
                var bulkProvider = new BulkTableInt32DataProvider(bulkReader, bulkTableName);

                // Order matters: the table is created and filled before the query, dropped after
                // it, and the reader is disposed last.
                command.PreQueryActions.Add(sqlConnection => BulkTableCreator.CreateBulkTable(bulkProvider, sqlConnection, null));
                sb.AppendLine(string.Format("DELETE FROM TransferMarker WHERE [Id] In (SELECT*FROM {0})", bulkTableName));
                command.PostQueryActions.Add(sqlConnection => BulkTableCreator.DropBulkTable(bulkProvider, sqlConnection, null));
                command.PostQueryActions.Add(sqlConnection => bulkReader.Dispose());
            }

            command.CommandText = sb.ToString();

            return command;
        }

        protected override string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Maps any marker below LowerBoundDateTime to the SQL minimum. For example,
            // DateTime.MinValue and SqlDateTime.MinValue + 3 ms are both written as
            // SqlDateTime.MinValue.
            DateTime attempt = CompletionMarker < LowerBoundDateTime ? SqlDateTime.MinValue.Value : CompletionMarker;
            // Insert does not look at RowNo, unlike IsValid, which the update path relies on.
            // Every identifying Guid must be non-empty.
            if (TransferGroupId != Guid.Empty && CollectionId != Guid.Empty && ArchiveSourceId != Guid.Empty && EncoderId != Guid.Empty && UsageId != Guid.Empty && OriginId != Guid.Empty && MediaTypeId != Guid.Empty && attempt <= SqlDateTime.MaxValue.Value)
            {
                // Doubled braces emit literal braces, so each Guid is sent in its braced form, for
                // example N'{...}'.
                return string.Format("exec [InsertTransferMarker] N'{{{0}}}', N'{{{1}}}', N'{{{2}}}', N'{{{3}}}', N'{{{4}}}', N'{{{5}}}', N'{{{6}}}', '{7}'", TransferGroupId, CollectionId, EncoderId, UsageId, OriginId, MediaTypeId, ArchiveSourceId, SqlDataHelper.ToStringSql(attempt));
            }
            throw new InvalidDataException("Cannot build Insert command (invalid data) :" + ToString());
        }

        protected override SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return null;
        }

        protected override string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            DateTime attempt = CompletionMarker < LowerBoundDateTime ? SqlDateTime.MinValue.Value : CompletionMarker;
            // Update sends only RowNo and the marker. The identifying Guids of an existing row are
            // never changed by it.
            if (IsValid())
            {
                return string.Format("exec [UpdateTransferMarker] {0}, '{1}'", RowNo, SqlDataHelper.ToStringSql(attempt));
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
        /// <remarks>Could be that two TransferMarker do not point exactly to the same DateTime (because of variable save times mostly) and so are considered the same thing</remarks>
        public bool Equals(TransferMarker tr)
        {
            // A SQL datetime is rounded to .000, .003 or .007 seconds, so a value read back can
            // differ slightly from the one written. Markers 3 ms apart compare equal; markers 6 ms
            // apart do not.
            return tr != null && CollectionId == tr.CollectionId && TransferGroupId == tr.TransferGroupId && ArchiveSourceId == tr.ArchiveSourceId && EncoderId == tr.EncoderId && UsageId == tr.UsageId && OriginId == tr.OriginId && MediaTypeId == tr.MediaTypeId && CompletionMarker.Subtract(tr.CompletionMarker).Duration().TotalMilliseconds < 5;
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
		    return Equals(obj as TransferMarker);
		}

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="TransferMarker"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The multiplications can overflow. In the default unchecked context they wrap instead
            // of throwing.
            int hash = 17;
            hash = (hash*29) + TransferGroupId.GetHashCode();
            hash = (hash*29) + CollectionId.GetHashCode();
            hash = (hash*29) + EncoderId.GetHashCode();
            hash = (hash*29) + UsageId.GetHashCode();
            hash = (hash*29) + OriginId.GetHashCode();
            hash = (hash*29) + MediaTypeId.GetHashCode();
            hash = (hash*29) + ArchiveSourceId.GetHashCode();
            // The marker is left out: Equals lets it differ by up to 4 ms, so markers it calls
            // equal could hash differently.

            return hash;
        }

        public override bool IsValid()
        {
            // RowNo of -1 means the object has no database row yet, so it cannot be updated. Only
            // the upper bound of the marker is checked because low values are mapped to the SQL
            // minimum.
            return
                RowNo != -1 &&
                TransferGroupId != Guid.Empty &&
                CollectionId != Guid.Empty &&
                ArchiveSourceId != Guid.Empty &&
                EncoderId != Guid.Empty &&
                UsageId != Guid.Empty &&
                OriginId != Guid.Empty &&
                MediaTypeId != Guid.Empty &&
                CompletionMarker <= SqlDateTime.MaxValue.Value;
        }

        /// <summary>
        /// Returns a human readable string with the information contained in this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Usage and media type are shown through StreamingType.FriendlyName rather than as raw
            // Guids.
            return string.Format("No:{0} TransferGroup:{1} CollId:{2} Enc:{3} Usage:{4} Origin:{5} MediaType:{6} ArcSrc:{7} Marker:{8}", RowNo, TransferGroupId, CollectionId, EncoderId, StreamingType.FriendlyName(UsageId), OriginId, StreamingType.FriendlyName(MediaTypeId), ArchiveSourceId, CompletionMarker);
        }

        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Expects columns in this order: Id (64-bit, cast to int), the seven Guids, then the
            // marker at ordinal 8.
            RowNo = (int) record.GetInt64(0);
            TransferGroupId = record.GetGuid(1);
            CollectionId = record.GetGuid(2);
            EncoderId = record.GetGuid(3);
            UsageId = record.GetGuid(4);
            OriginId = record.GetGuid(5);
            MediaTypeId = record.GetGuid(6);
            ArchiveSourceId = record.GetGuid(7);
            CompletionMarker = record.GetDateTime(8);
            // Mirrors the write mapping, so a marker stored as "none" comes back as
            // DateTime.MinValue rather than the SQL minimum.
            if (CompletionMarker < LowerBoundDateTime)
            {
                CompletionMarker = DateTime.MinValue;
            }
        }
    }
}
