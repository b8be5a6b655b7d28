/*
 * StreamFilterAgent is a persisted row with nine columns: a server, a service id, an output stream
 * URI and its hash, a StreamFilter value, a subnet, and a multicast address and port. Static
 * schema pieces are built once from attributes, and Fill, GetValues and FillDataRow move the
 * columns in the order the Order attributes give, with the Id key third. MulticastEndPoint turns
 * the stored address and port into an IPEndPoint. StreamFilterAgentDataAccess finds agents by
 * exact output URI text and subnet and returns the first match.
 */
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;

using SQLDataAccessLayer=Lantedor.StreamManagement.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    [DataObject]
    public class StreamFilterAgent : IDataObject, ICloneable
    {
        #region Static Members

        private static readonly IEnumerable<SqlBulkCopyColumnMapping> s_columnMapping;
        private static readonly System.Data.DataTable s_dataTable;
        private static readonly System.Data.DataTable s_dataTableWithoutId;
        private static readonly string s_tableName;

        #endregion

        #region Constructors

        static StreamFilterAgent()
        {
            // Runs once before first use; the withId flag of GetDataTable picks between the two
            // tables built here.
            s_dataTable = DataObjectAttribute.DataTable(typeof(StreamFilterAgent));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(StreamFilterAgent), false);
            s_columnMapping = SQLDataAccessLayer.DataMemberAttribute.GetColumnMapping(typeof(StreamFilterAgent));
            s_tableName = DataObjectAttribute.GetTableName(typeof(StreamFilterAgent));
        }

        public StreamFilterAgent()
        {
            // Starting empty makes MulticastEndPoint use IPAddress.Any until an address is set.
            MulticastIP = string.Empty;
        }
        #endregion

        #region Properties

        public IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping
        {
            get { return s_columnMapping; }
        }

        public string TableName
        {
            get { return s_tableName; }
        }

        [SQLDataAccessLayer.DataMember(Order = 1)]
        public Guid LantedorServer { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 2)]
        public string LantedorServiceId { get; set; }

        /// <summary>
        /// The key sits at Order 3, so Fill reads it at index 2 and GetValuesWithoutId skips the
        /// third value.
        /// </summary>
        [PrivateKeyDataMember(Order = 3)]
        public long Id { get; set; }

        public object Identity
        {
            get { return Id; }
        }

        [SQLDataAccessLayer.DataMember(Order = 4)]
        public string OutputtedStreamUri { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 5)]
        public int OutputtedStreamUriHash { get; set; }

        /// <summary>
        /// A long, the same type as StreamFilter.Id.
        /// </summary>
        [SQLDataAccessLayer.DataMember(Order = 6)]
        public long StreamFilter { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 7)]
        public Guid Subnet { get; set; }
        [SQLDataAccessLayer.DataMember(Order = 8)]
        public string MulticastIP { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 9)]
        public int MulticastPort { get; set; }

        /// <returns>the multicast end point, with the ip address filled in if available</returns>
        public IPEndPoint MulticastEndPoint
        {
            get
            {
                return string.IsNullOrEmpty(MulticastIP)
                    ? new IPEndPoint(IPAddress.Any, MulticastPort)
                    : new IPEndPoint(IPAddress.Parse(MulticastIP), MulticastPort);
            }
        }

        public bool UsesIndex
        {
            get { return true; }
        }
        #endregion

        #region Methods



        /// <summary>
        ///  a deep copy of the entity
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every member is a Guid, a number or a string, so the copy shares nothing mutable
            // with the original.
            return new StreamFilterAgent
            {
                LantedorServer = LantedorServer,
                LantedorServiceId = LantedorServiceId,
                Id = Id,
                OutputtedStreamUri = OutputtedStreamUri,
                OutputtedStreamUriHash = OutputtedStreamUriHash,
                StreamFilter = StreamFilter,
                Subnet = Subnet,
                MulticastIP = MulticastIP,
                MulticastPort = MulticastPort,
            };
        }

        public void Fill(IDataReader reader)
        {
            // Columns are read by position, index being Order minus one, so the attribute Order
            // values and this sequence must change together.
            LantedorServer = reader.GetGuid(0);
            LantedorServiceId = reader.GetString(1);
            Id = reader.GetInt64(2);
            OutputtedStreamUri = reader.GetString(3);
            OutputtedStreamUriHash = reader.GetInt32(4);
            StreamFilter = reader.GetInt64(5);
            Subnet = reader.GetGuid(6);
            MulticastIP = reader.GetString(7);
            MulticastPort = reader.GetInt32(8);
        }

        public System.Data.DataTable GetDataTable(bool withId)
        {
            return withId ? s_dataTable : s_dataTableWithoutId;
        }

        public IEnumerable<object> GetValues()
        {
            // Same order as Fill; GetValuesWithoutId below is this list without its third value.
            yield return LantedorServer;
            yield return LantedorServiceId;
            yield return Id;
            yield return OutputtedStreamUri;
            yield return OutputtedStreamUriHash;
            yield return StreamFilter;
            yield return Subnet;
            yield return MulticastIP;
            yield return MulticastPort;
        }

        public IEnumerable<object> GetValuesWithoutId()
        {
            yield return LantedorServer;
            yield return LantedorServiceId;
            yield return OutputtedStreamUri;
            yield return OutputtedStreamUriHash;
            yield return StreamFilter;
            yield return Subnet;
            yield return MulticastIP;
            yield return MulticastPort;
        }

        public void SetIdentity(object identity)
        {
            Id = Convert.ToInt64(identity);
        }

        public System.Data.DataRow FillDataRow(System.Data.DataRow dataRow)
        {
            // Columns are set by name, so order does not matter here.
            dataRow["LantedorServer"] = LantedorServer;
            dataRow["LantedorServiceId"] = LantedorServiceId;
            dataRow["Id"] = Id;
            dataRow["OutputtedStreamUri"] = OutputtedStreamUri;
            dataRow["OutputtedStreamUriHash"] = OutputtedStreamUriHash;
            dataRow["StreamFilter"] = StreamFilter;
            dataRow["Subnet"] = Subnet;
            dataRow["MulticastIP"] = MulticastIP;
            dataRow["MulticastPort"] = MulticastPort;
            return dataRow;
        }

        public System.Data.DataRow FillDataRowWithoutId(System.Data.DataRow dataRow)
        {
            dataRow["LantedorServer"] = LantedorServer;
            dataRow["LantedorServiceId"] = LantedorServiceId;
            dataRow["OutputtedStreamUri"] = OutputtedStreamUri;
            dataRow["OutputtedStreamUriHash"] = OutputtedStreamUriHash;
            dataRow["StreamFilter"] = StreamFilter;
            dataRow["Subnet"] = Subnet;
            dataRow["MulticastIP"] = MulticastIP;
            dataRow["MulticastPort"] = MulticastPort;
            return dataRow;
        }
        #endregion
    }
    public class StreamFilterAgentDataAccess : DataAccessObjectCached<StreamFilterAgent, long>
    {
        #region Constructors

        public StreamFilterAgentDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess)
            : base(dataAccessContext, dataAccess, null)
        {
        }
        #endregion

        #region IStreamFilterAgentDataAccess Members
        public StreamFilterAgent Get(Uri outputtedFusionStreamUri, Guid subnet)
        {
            // Matching is exact string equality, so the Uri's ToString text must equal the stored
            // OutputtedStreamUri.
            return Get(outputtedFusionStreamUri.ToString(), subnet);
        }
        public StreamFilterAgent Get(string outputtedStreamUri, Guid subnet)
        {
            IList<StreamFilterAgent> list = GetAll(outputtedStreamUri, subnet);

            // No match, or a null list, gives null; with several matches the first one returned by
            // GetAll wins.
            if (list == null || list.Count == 0) return null;

            return list[0];
        }

        public IList<StreamFilterAgent> GetAll(string outputtedStreamUri, Guid subnet)
        {
            // Both the URI text and the subnet must be equal; the same URI on another subnet is a
            // separate agent.
            return GetWhere(streamFilterAgent =>

                streamFilterAgent.OutputtedStreamUri == outputtedStreamUri
                && streamFilterAgent.Subnet == subnet);
        }
        #endregion
    }
}
