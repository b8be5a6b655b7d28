using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// A row of the Source table: one recorded stream, named by its collection (camera), encoder,
    /// usage (live, recording...), origin (the archiver that recorded it), media type and origin
    /// type. Video files and events point at it by its number.
    /// </summary>
    [Serializable]
    public sealed class UniqueSource : WritableArchiverData, IEquatable<UniqueSource>
    {
        public static readonly UniqueSource InvalidInstance = new UniqueSource(Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, 0);

        public UniqueSource()
        {
        }

        public UniqueSource(Guid collection, Guid encoder, Guid usage, Guid origin, Guid mediaType, int originType)
        {
            Collection = collection;
            Encoder = encoder;
            Usage = usage;
            Origin = origin;
            MediaType = mediaType;
            OriginType = originType;
        }

        public Guid Collection { get; private set; }
        public Guid Encoder { get; private set; }
        public Guid Usage { get; private set; }
        public Guid Origin { get; private set; }
        public Guid MediaType { get; private set; }
        public int OriginType { get; private set; }

        /// <summary>A source names all five of its GUIDs; its row number may not be known yet.</summary>
        public override bool IsValid()
        {
            return Collection != Guid.Empty && Encoder != Guid.Empty && Usage != Guid.Empty && Origin != Guid.Empty && MediaType != Guid.Empty;
        }

        public bool Equals(UniqueSource other)
        {
            return other != null && Collection == other.Collection && Encoder == other.Encoder && Usage == other.Usage
                   && Origin == other.Origin && MediaType == other.MediaType && OriginType == other.OriginType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UniqueSource);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 29 + Collection.GetHashCode();
                hash = hash * 29 + Encoder.GetHashCode();
                hash = hash * 29 + Usage.GetHashCode();
                hash = hash * 29 + Origin.GetHashCode();
                hash = hash * 29 + MediaType.GetHashCode();
                return hash * 29 + OriginType;
            }
        }

        public override string ToString()
        {
            return string.Format("No:{0} Coll:{1} Enc:{2} Usage:{3} Origin:{4} MediaType:{5} OriginType:{6}", RowNo, Collection, Encoder, Usage, Origin, MediaType, OriginType);
        }

        /// <summary>Columns No, Collection, Encoder, Usage, Origin, OriginType, MediaType, as the Source table holds them.</summary>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            RowNo = Convert.ToInt32(record.GetValue(0));
            Collection = record.GetGuid(1);
            Encoder = record.GetGuid(2);
            Usage = record.GetGuid(3);
            Origin = record.GetGuid(4);
            OriginType = Convert.ToInt32(record.GetValue(5));
            MediaType = record.GetGuid(6);
        }

        protected override string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return null;
        }

        protected override string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return null;
        }

        /// <summary>InsertSource returns the source's number, new or already there.</summary>
        protected override SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            var command = new SqlCommand(string.Format("exec [InsertSource] @Collection{0}, @Encoder{0}, @Usage{0}, @Origin{0}, @OriginType{0}, @MediaType{0}", uniqueID));
            command.Parameters.AddWithValue("@Collection" + uniqueID, Collection);
            command.Parameters.AddWithValue("@Encoder" + uniqueID, Encoder);
            command.Parameters.AddWithValue("@Usage" + uniqueID, Usage);
            command.Parameters.AddWithValue("@Origin" + uniqueID, Origin);
            command.Parameters.AddWithValue("@OriginType" + uniqueID, OriginType);
            command.Parameters.AddWithValue("@MediaType" + uniqueID, MediaType);
            return command;
        }

        protected override SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return null;
        }

        /// <summary>
        /// Deletes the sources by number (and, when cascading, their video files and events, whose tables are
        /// picked by the source number modulo 32), with the numbers as parameters.
        /// </summary>
        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            var numbers = items.OfType<UniqueSource>().Select(x => x.RowNo).Where(x => x != -1).ToList();
            var command = new MultipleCommand { CommandText = "SELECT " + numbers.Count };
            command.PreQueryActions.Add(connection =>
            {
                foreach (var no in numbers)
                {
                    var sql = (doCascadingDelete ? "DELETE FROM [VideoFile" + (no % 32) + "] WHERE [SourceNo] = @No; DELETE FROM [Event" + (no % 32) + "] WHERE [SourceNo] = @No; " : string.Empty)
                              + "DELETE FROM [Source] WHERE [No] = @No";
                    ArchiverDatabase.Execute(connection, sql, "@No", no);
                }
            });
            return command;
        }
    }
}
