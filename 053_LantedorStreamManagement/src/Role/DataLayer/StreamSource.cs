/*
 * Holds one persisted stream-source row and converts it between objects, data-reader rows,
 * DataRows and ordered value sequences. The four identity columns (streaming mode, source id,
 * elementary id, media type) are not stored on the object itself. They live in a shared
 * StreamSourceIdentity whose hash becomes SourcePathHash and also drives Equals and GetHashCode.
 * Owners are kept as a StreamOwnerList and cross the database boundary only as the string form
 * exposed by StreamOwners. The static constructor builds the table schemas, column mappings and
 * table name once from the type's attributes, and every instance shares them.
 */
namespace Lantedor.StreamManagement.Role.DataLayer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Net;
    using Lantedor.Net.Streaming;
    using Lantedor.Net.Streaming.Sdp;
    using Lantedor.Net.Streaming.Sdp.Media;
    using Lantedor.StreamManagement.DataLayer.Helpers;
    using Lantedor.StreamManagement.Role.DataLayer.Helpers;
    using Lantedor.Synergis.Common.Enumerations;

    [DataObject]
    public class StreamSource : IDataObject, ICloneable, IEquatable<StreamSource>
     {
        /// <summary>
        /// Built once in the static constructor from the DataMember attributes, so all instances
        /// return the same mapping object.
        /// </summary>
        private static readonly IEnumerable<SqlBulkCopyColumnMapping> s_columnMapping;
        private static readonly DataTable s_dataTable;
        /// <summary>
        /// Schema without the Id column, paired with FillDataRowWithoutId and GetValuesWithoutId
        /// and returned by GetDataTable(false).
        /// </summary>
        private static readonly DataTable s_dataTableWithoutId;
        private static readonly string s_tableName;
        /// <summary>
        /// The reference never changes, but the identity property setters below mutate its
        /// contents, which changes SourcePathHash, equality and the hash code together.
        /// </summary>
        public readonly StreamSourceIdentity StreamSourceIdentity;
        /// <summary>
        /// Replaced wholesale whenever StreamOwners is assigned, since that setter parses a new
        /// list instead of merging.
        /// </summary>
        private StreamOwnerList m_streamOwners;

        [DataMember(Order = 1)]
        public string Association { get; set; }

        public IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping => s_columnMapping;

        [PrivateKeyDataMember(Order = 2)]
        public long Id { get; set; }

        public object Identity => Id;

        public bool IsMulticastAddressNeeded
        {
            get
            {
                bool multicastNeeded = false;

                // We only need a multicast address if we are using multicast, 
                // but not in case of an ingested stream output.
                if (StreamingMode == 1 && !StreamSourceIdentity.IsStreamOutput)
                {
                    // Only the first media entry's X-UniqueStream attribute is consulted, and its
                    // value goes through bool.Parse, which throws for anything but "true" or
                    // "false" (case-insensitive).
                    SessionDescriptor sessionDescriptor = SessionDescriptor.Parse(Sdp);
                    if (sessionDescriptor != null && (sessionDescriptor.Media != null && sessionDescriptor.Media[0].Attributes.ContainsKey("X-UniqueStream")))
                    {
                        multicastNeeded = !bool.Parse(sessionDescriptor.Media[0].Attributes["X-UniqueStream"]);
                    }
                    else
                    {
                        // For older camera connectors compatibility, that don't define the attribute, we assume they 
                        // are not sharable.
                        multicastNeeded = true;
                    }
                }
                return multicastNeeded;
            }
        }

        [DataMember(Order = 13)]
        public DateTime LastRegistered { get; set; }

        public IPEndPoint MulticastEndPoint =>
            string.IsNullOrEmpty(MulticastIP)
                ? new IPEndPoint(IPAddress.Any, MulticastPort)
                : new IPEndPoint(IPAddress.Parse(MulticastIP), MulticastPort);

        [DataMember(Order = 3)]
        public string MulticastIP { get; set; }

        [DataMember(Order = 4)]
        public int MulticastPort { get; set; }

        public bool PriorizeOwners { get; set; }

        [DataMember("SDP", Order = 5)]
        public string Sdp { get; set; }

        [DataMember(Order = 6)]
        public Guid SourceId
        {
            get { return StreamSourceIdentity.SourceId; }
            set { StreamSourceIdentity.SourceId = value; }
        }

        /// <summary>
        /// The getter always recomputes from the current identity fields, and the setter discards
        /// its value, so assignments from Fill or Clone have no effect on the result.
        /// </summary>
        [DataMember(Order = 7)]
        public int SourcePathHash
        {
            get { return StreamSourceIdentity.GetHashCode(); }
            set {}
        }

        [DataMember(Order = 8)]
        public byte StreamingMode
        {
            get { return StreamSourceIdentity.StreamingMode; }
            set { StreamSourceIdentity.StreamingMode = value; }
        }

        /// <summary>
        /// Round-trips through StreamOwnerList.Parse and ToString; reading then writing the same
        /// string produces a fresh, equivalent list.
        /// </summary>
        [DataMember(Order = 11)]
        public string StreamOwners
        {
            get { return m_streamOwners.ToString(); }
            set { m_streamOwners = StreamOwnerList.Parse(value); }
        }


        
        [DataMember(Order = 10)]
        public Guid StreamType
        {
            get { return StreamSourceIdentity.MediaType; }
            set { StreamSourceIdentity.MediaType = value; }
        }
        [DataMember(Order = 9)]
        public Guid ElementaryId
        {
            get { return StreamSourceIdentity.ElementId; }
            set { StreamSourceIdentity.ElementId = value; }
        }
        public string TableName => s_tableName;

        [DataMember(Order = 12)]
        public byte Transport { get; set; }

        public bool UsesIndex => true;

        /// <summary>
        /// Runs once before first use of the type; the column mapping and both tables are then
        /// shared across threads and instances.
        /// </summary>
        static StreamSource()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof (StreamSource));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof (StreamSource), false);
            s_columnMapping = DataMemberAttribute.GetColumnMapping(typeof(StreamSource));
            s_tableName = DataObjectAttribute.GetTableName(typeof (StreamSource));
        }

        public StreamSource()
        {
            m_streamOwners = new StreamOwnerList();
            StreamSourceIdentity = new StreamSourceIdentity();
        }

        /// <summary>
        /// Copies through the property setters, so the clone gets its own identity values in its
        /// own StreamSourceIdentity and a separately parsed owners list rather than shared
        /// references.
        /// </summary>
        public object Clone()
        {
            return new StreamSource
            {
                Association = Association,
                Id = Id,
                MulticastIP = MulticastIP,
                MulticastPort = MulticastPort,
                Sdp = Sdp,
                SourceId = SourceId,
                SourcePathHash = SourcePathHash,
                StreamingMode = StreamingMode,
                ElementaryId = ElementaryId,
                StreamType = StreamType,
                StreamOwners = StreamOwners,
                Transport = Transport,
                LastRegistered = LastRegistered
            };
        }

        public void AddStreamOwners(IEnumerable<StreamOwnerInfo> streamOwners, bool prioritizeNewSources)
        {
            m_streamOwners.AddStreamOwners(streamOwners, prioritizeNewSources);
        }

        /// <summary>
        /// Compares only the four identity fields; Id, SDP, owners and the multicast settings are
        /// ignored, so two rows with different Ids can be equal.
        /// </summary>
        public bool Equals(StreamSource other)
        {
            return StreamSourceIdentity.Equals(other.StreamSourceIdentity);
        }

        /// <summary>
        /// Column indexes 0 to 12 equal each DataMember Order minus one (Association is Order 1 and
        /// index 0, LastRegistered is Order 13 and index 12), the same order GetValues yields.
        /// </summary>
        public void Fill(Helpers.IDataReader reader)
        {
            Association = reader.GetString(0);
            Id = reader.GetInt64(1);
            MulticastIP = reader.GetString(2);
            MulticastPort = reader.GetInt32(3);
            Sdp = reader.GetString(4);
            SourceId = reader.GetGuid(5);
            // Has no effect because the SourcePathHash setter is empty; the value is recomputed
            // from the identity read in the next lines.
            SourcePathHash = reader.GetInt32(6);
            StreamingMode = reader.GetByte(7);
            ElementaryId = reader.GetGuid(8);
            StreamType = reader.GetGuid(9);
            StreamOwners = reader.GetString(10);
            Transport = reader.GetByte(11);
            LastRegistered = reader.GetDateTime(12);
        }

        /// <summary>
        /// Columns are addressed by name, so this order need not match Order. DateTime.MinValue
        /// serves as "not registered" and is stored as NULL, and a null Association is stored as an
        /// empty string.
        /// </summary>
        public DataRow FillDataRow(DataRow dataRow)
        {
            dataRow["SourcePathHash"] = SourcePathHash;
            dataRow["Id"] = Id;
            dataRow["StreamingMode"] = StreamingMode;
            dataRow["SourceId"] = SourceId;
            dataRow["StreamType"] = StreamType;
            dataRow["ElementaryId"] = ElementaryId;
            dataRow["SDP"] = Sdp;
            dataRow["StreamOwners"] = StreamOwners;
            dataRow["Transport"] = Transport;
            dataRow["MulticastIP"] = MulticastIP;
            dataRow["MulticastPort"] = MulticastPort;
            dataRow["Association"] = Association ?? string.Empty;
            if (LastRegistered == DateTime.MinValue)
            {
                dataRow["LastRegistered"] = DBNull.Value;
            }
            else
            {
                dataRow["LastRegistered"] = LastRegistered;
            }

            return dataRow;
        }

        public DataRow FillDataRowWithoutId(DataRow dataRow)
        {
            dataRow["SourcePathHash"] = SourcePathHash;
            dataRow["StreamingMode"] = StreamingMode;
            dataRow["SourceId"] = SourceId;
            dataRow["StreamType"] = StreamType;
            dataRow["ElementaryId"] = ElementaryId;
            dataRow["SDP"] = Sdp;
            dataRow["StreamOwners"] = StreamOwners;
            dataRow["Transport"] = Transport;
            dataRow["MulticastIP"] = MulticastIP;
            dataRow["MulticastPort"] = MulticastPort;
            dataRow["Association"] = Association ?? string.Empty;
            if (LastRegistered == DateTime.MinValue)
            {
                dataRow["LastRegistered"] = DBNull.Value;
            }
            else
            {
                dataRow["LastRegistered"] = LastRegistered;
            }
            return dataRow;
        }

        /// <summary>
        /// Returns the shared static instance rather than a copy, so every caller sees the same
        /// table object.
        /// </summary>
        public DataTable GetDataTable(bool withId)
        {
            if (withId == false)
            {
                return s_dataTableWithoutId;
            }
            return s_dataTable;
        }

        /// <summary>
        /// Uses the same identity as Equals, keeping hashing consistent with equality for
        /// dictionaries and lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return StreamSourceIdentity.GetHashCode();
        }

        /// <summary>
        /// The byte is cast to the StreamingMode enum, so a defined value prints as its name and an
        /// undefined one as its number, followed by source, elementary and type ids separated by
        /// slashes.
        /// </summary>
        public string GetSourcePath()
        {
            return ((StreamingMode)StreamingMode) + "/" + SourceId + "/" + ElementaryId + "/" + StreamType;
        }

        /// <summary>
        /// Returns the internal list itself, so later AddStreamOwners or RemoveStreamOwners calls
        /// are visible through it.
        /// </summary>
        public IEnumerable<StreamOwnerInfo> GetStreamOwnerInfos()
        {
            return m_streamOwners;
        }

        public IEnumerable<Guid> GetStreamOwnerGuids()
        {
            // Lazy projection: the owner ids are read when the result is enumerated, not when this
            // is called.
            return m_streamOwners.Select(owner => owner.OwnerId);
        }

        /// <summary>
        /// Same order as the Fill indexes. Unlike FillDataRow, LastRegistered is yielded as is, so
        /// DateTime.MinValue is not turned into NULL here.
        /// </summary>
        public IEnumerable<object> GetValues()
        {
            yield return Association ?? string.Empty;
            yield return Id;
            yield return MulticastIP;
            yield return MulticastPort;
            yield return Sdp;
            yield return SourceId;
            yield return SourcePathHash;
            yield return StreamingMode;
            yield return ElementaryId;
            yield return StreamType;
            yield return StreamOwners;
            yield return Transport;
            yield return LastRegistered;
        }

        /// <summary>
        /// Identical to GetValues with the Id entry dropped, matching the without-Id schema.
        /// </summary>
        public IEnumerable<object> GetValuesWithoutId()
        {
            yield return Association ?? string.Empty;
            yield return MulticastIP;
            yield return MulticastPort;
            yield return Sdp;
            yield return SourceId;
            yield return SourcePathHash;
            yield return StreamingMode;
            yield return ElementaryId;
            yield return StreamType;
            yield return StreamOwners;
            yield return Transport;
            yield return LastRegistered;
        }

        public void RemoveStreamOwners(IEnumerable<Guid> streamOwners)
        {
            m_streamOwners.RemoveStreamOwners(streamOwners);
        }

        /// <summary>
        /// Convert.ToInt64 accepts any boxed numeric value, such as an int or decimal, and converts
        /// it to long.
        /// </summary>
        public void SetIdentity(object identity)
        {
            Id = Convert.ToInt64(identity);
        }

        /// <summary>
        /// Sets all four identity components, which changes SourcePathHash, Equals and GetHashCode;
        /// the other columns are untouched.
        /// </summary>
        public void SetSourcePath(IFusionUriPath sourcePath)
        {
            StreamingMode = (byte)sourcePath.StreamingMode;
            SourceId = sourcePath.CollectionId;
            StreamType = sourcePath.MediaType;
            ElementaryId = sourcePath.ElementaryId;
        }

        public void SetSourcePath(StreamSource source)
        {
            StreamingMode = source.StreamingMode;
            SourceId = source.SourceId;
            StreamType = source.StreamType;
            ElementaryId = source.ElementaryId;
        }

        public override string ToString()
        {
            // Returns the Id in its default decimal form.
            return Id.ToString();
        }
    }
}
