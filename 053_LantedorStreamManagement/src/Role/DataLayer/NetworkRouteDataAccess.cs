using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Data model for network route
    /// </summary>
    [DataObject]
    public class NetworkRoute : IDataObject, System.ICloneable, System.IEquatable<NetworkRoute>
    {
        #region Private Fields

        /// <summary>
        /// Shared per type, built once in the static constructor.
        /// </summary>
        private static readonly System.Collections.Generic.IEnumerable<System.Data.SqlClient.SqlBulkCopyColumnMapping> s_columnMapping;

        private static readonly System.Data.DataTable s_dataTable;
        private static readonly System.Data.DataTable s_dataTableWithoutId;
        private static readonly String s_tableName;

        #endregion Private Fields

        #region Public Constructors

        static NetworkRoute()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof(NetworkRoute));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(NetworkRoute), false);
            s_columnMapping = Lantedor.StreamManagement.DataLayer.Helpers.DataMemberAttribute.GetColumnMapping(typeof(NetworkRoute));
            s_tableName = DataObjectAttribute.GetTableName(typeof(NetworkRoute));
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>Columns mapping cache of <see cref="NetworkRoute" />.</summary>
        public System.Collections.Generic.IEnumerable<System.Data.SqlClient.SqlBulkCopyColumnMapping> ColumnMapping
        {
            get { return s_columnMapping; }
        }

        /// <summary>Gets or sets the tuple (SubnetFrom, SubnetTo)</summary>
        /// <value>Gets or sets the tuple (SubnetFrom, SubnetTo)</value>
        /// <remarks>1 network route guid identifies 1 pair subnetFrom-subnetTo, for example <seealso cref="NetworkRoutes"/>
        ///</remarks>
        [PrivateKeyDataMember(Order = 1)]
        public System.Guid Id { get; set; }

        /// <summary>
        /// Boxes the Guid key used by the cached base class.
        /// </summary>
        public object Identity
        {
            get
            {
                return Id;
            }
        }

        /// <summary>Gets or sets the latency of this route.</summary>
        /// <value>Gets or sets the latency of this route.</value>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 2)]
        public int Latency { get; set; }

        /// <summary>Gets or sets the guid of the source/from subnet's guid</summary>
        /// <value>Gets or sets the guid identifiying the source subnet</value>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 3)]
        public System.Guid SubnetFrom { get; set; }

        /// <summary>Gets or sets the destination subnet's guid</summary>
        /// <value>Gets or sets the guid of the destination/to subnet</value>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 4)]
        public System.Guid SubnetTo { get; set; }

        /// <summary>Gets or sets the tunnel guid.</summary>
        /// <value>Gets or sets the tunnel guid.</value>
        /// <remarks>this currently identifies a lantedor redirector instance in the security center boundaries but could point to anything else</remarks>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 6)]
        public System.Guid BoRouteGuid { get; set; }

        /// <summary>Gets or sets if the route should should the public or local address for the tunnel instance</summary>
        /// <value>Gets or sets if the route should should the public or local address for the tunnel instance</value>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 7)]
        public bool UsePrivateAddress { get; set; }

        /// <summary>
        /// Any non-zero value marks the route as a hierarchical parent link, as
        /// GetHierarchicalRoute_GetToTop filters on Properties != 0.
        /// </summary>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 8)]
        public int Properties { get; set; }

        public string TableName
        {
            get
            {
                return s_tableName;
            }
        }

        /// <summary>Gets or sets the preferred communication transport to use over the route.</summary>
        /// <value>Gets or sets preferred communication transport to use over the route.</value>
        /// <remarks>
        /// use the <seealso cref="StreamMgmtReqAccessPointSettingMsg.TransportType_RTSPInterleaved"/>-like constants
        /// to interpret this value correctly
        /// </remarks>
        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 5)]
        public byte Transport { get; set; }

        /// <summary>
        /// Unlike IpRange, which returns true here.
        /// </summary>
        public bool UsesIndex { get { return false; } }

        #endregion Public Properties

        #region Public Methods

        public object Clone()
        {
            return new NetworkRoute()
            {
                Id = this.Id,
                Latency = this.Latency,
                SubnetFrom = this.SubnetFrom,
                SubnetTo = this.SubnetTo,
                Transport = this.Transport,
                BoRouteGuid = this.BoRouteGuid,
                UsePrivateAddress = this.UsePrivateAddress,
                Properties = this.Properties
            };
        }

        public bool Equals(NetworkRoute other)
        {
            // Equality uses only Id and BoRouteGuid, so two routes differing in latency or
            // transport compare equal; a null argument throws.
            return Id == other.Id && BoRouteGuid == other.BoRouteGuid;
        }

        public void Fill(IDataReader reader)
        {
            // Reader ordinals follow column order, where Transport is at ordinal 4 even though its
            // DataMember Order is 5.
            this.Id = reader.GetGuid(0);
            this.Latency = reader.GetInt32(1);
            this.SubnetFrom = reader.GetGuid(2);
            this.SubnetTo = reader.GetGuid(3);
            this.Transport = reader.GetByte(4);
            this.BoRouteGuid = reader.GetGuid(5);
            this.UsePrivateAddress = reader.GetBoolean(6);
            this.Properties = reader.GetInt32(7);
        }

        public System.Data.DataTable GetDataTable(bool withId)
        {
            return withId ? s_dataTable : s_dataTableWithoutId;
        }

        public override int GetHashCode()
        {
            // Adding the two hash codes keeps the hash consistent with Equals; integer overflow
            // wraps, since the build does not use checked arithmetic.
            return Id.GetHashCode() + BoRouteGuid.GetHashCode();
        }

        public System.Collections.Generic.IEnumerable<object> GetValues()
        {
            yield return this.Id;
            yield return this.Latency;
            yield return this.SubnetFrom;
            yield return this.SubnetTo;
            yield return this.Transport;
            yield return this.BoRouteGuid;
            yield return this.UsePrivateAddress;
            yield return this.Properties;
        }

        public System.Collections.Generic.IEnumerable<object> GetValuesWithoutId()
        {
            yield return this.Latency;
            yield return this.SubnetFrom;
            yield return this.SubnetTo;
            yield return this.Transport;
            yield return this.BoRouteGuid;
            yield return this.UsePrivateAddress;
            yield return this.Properties;
        }

        /// <summary>
        /// Intentionally empty: the Guid Id is set by the caller, so there is no database-generated
        /// identity to copy back.
        /// </summary>
        public void SetIdentity(object identity)
        {
        }

        public override string ToString()
        {
            // Format "D" gives hyphenated Guids, for example
            // 00000000-0000-0000-0000-000000000000-->... in the debug display.
            return string.Format("{0}-->{1}", SubnetFrom.ToString("D"), SubnetTo.ToString("D"));
        }

        public System.Data.DataRow FillDataRow(System.Data.DataRow dataRow)
        {
            dataRow["Id"] = Id;
            dataRow["Latency"] = Latency;
            dataRow["SubnetFrom"] = SubnetFrom;
            dataRow["SubnetTo"] = SubnetTo;
            dataRow["Transport"] = Transport;
            dataRow["BoRouteGuid"] = BoRouteGuid;
            dataRow["UsePrivateAddress"] = UsePrivateAddress;
            dataRow["Properties"] = Properties;
            return dataRow;
        }

        public System.Data.DataRow FillDataRowWithoutId(System.Data.DataRow dataRow)
        {
            dataRow["Latency"] = Latency;
            dataRow["SubnetFrom"] = SubnetFrom;
            dataRow["SubnetTo"] = SubnetTo;
            dataRow["Transport"] = Transport;
            dataRow["BoRouteGuid"] = BoRouteGuid;
            dataRow["UsePrivateAddress"] = UsePrivateAddress;
            dataRow["Properties"] = Properties;
            return dataRow;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Keeps two secondary indexes in step with the base cache: one by ordered (SubnetFrom,
    /// SubnetTo) pair and one by either endpoint.
    /// </summary>
    public class NetworkRouteDataAccess : DataAccessObjectCached<NetworkRoute, System.Guid>
    {
        public event EventHandler<System.EventArgs> NetworkRoutesModified;

        /// <summary>
        /// key[SubnetA, SubnetB]: Networkroute connecting SubnetA and SubnetB.
        /// </summary>
        private readonly Dictionary<GuidTuple, Dictionary<System.Guid, NetworkRoute>> m_subnetFromTo = new Dictionary<GuidTuple, Dictionary<System.Guid, NetworkRoute>>();

        /// <summary>
        /// Each route is stored under both its SubnetFrom and its SubnetTo key; when both are equal
        /// it is stored once, because AddHelper keys by route Id.
        /// </summary>
        private readonly Dictionary<System.Guid, Dictionary<System.Guid, NetworkRoute>> m_subnetAny = new Dictionary<System.Guid, Dictionary<System.Guid, NetworkRoute>>();

        public NetworkRouteDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess)
            : base(dataAccessContext, dataAccess, null)
        {
            EventAdded += RaiseNetworkRoutesModified;
            EventDeleted += RaiseNetworkRoutesModified;
            EventUpdated += RaiseNetworkRoutesModified;

            // Indexes the records the base constructor already loaded, since the OnAddLocked hooks
            // do not run for that initial load.
            foreach (var routeInfo in m_oValues.Values)
            {
                AddHelper(routeInfo, new GuidTuple(routeInfo.SubnetFrom, routeInfo.SubnetTo), m_subnetFromTo);
                AddHelper(routeInfo, routeInfo.SubnetFrom, m_subnetAny);
                AddHelper(routeInfo, routeInfo.SubnetTo, m_subnetAny);
            }
        }

        public override void Dispose()
        {
            // Unsubscribe before base disposal so that no event fires into a half-disposed object.
            EventAdded -= RaiseNetworkRoutesModified;
            EventDeleted -= RaiseNetworkRoutesModified;
            EventUpdated -= RaiseNetworkRoutesModified;

            base.Dispose();
        }

        [UserCommand("MediaRouter DB commands")]
        [DebugMethod(DisplayName = "Display NetworkRoute cache")]
        internal void Debug_DisplayCache()
        {
            StringBuilder sb = DebugMethodContext.Output;

            foreach (NetworkRoute obj in m_oValues.Values)
            {
                sb.AppendLine(obj.ToString());
            }
        }

        /// <summary>Converts how one subnet (on a cluster of a redirector, for example) talks to its neighboor. </summary>
        /// <param name="subnetFrom">Guid of the subnet from where the conversation starts.</param>
        /// <param name="subnetTo">Guid of the subnet where the conversation ends</param>
        /// <returns></returns>
        public IList<NetworkRoute> Get(System.Guid subnetFrom, System.Guid subnetTo)
        {
            // Results are clones, so callers can modify them without corrupting the cached objects
            // shared by the indexes.
            using (m_lock.ReadLock())
            {
                // The key is ordered: Get(A, B) does not return a route stored as B to A.
                GuidTuple tuple = new GuidTuple(subnetFrom, subnetTo);
                Dictionary<System.Guid, NetworkRoute> networkRouteByGuid = null;
                if (m_subnetFromTo.TryGetValue(tuple, out networkRouteByGuid) && networkRouteByGuid != null)
                    return networkRouteByGuid.Values
                        .Select(o => (NetworkRoute)o.Clone())
                        .ToList();

                // An unknown pair returns an empty list, never null.
                return new List<NetworkRoute>();
            }
        }

        /// <summary>Converts how one subnet (on a cluster of a redirector, for example) talks to its neighboor using a security center boundary redirector (BoRoute)</summary>
        /// <param name="subnetFrom">Guid of the subnet from where the conversation starts.</param>
        /// <param name="subnetTo">Guid of the subnet where the conversation ends</param>
        /// <param name="boRouteID">The BoRoute through which the conversation goes</param>
        /// <returns>a list of routes for the given BO</returns>
        public IList<NetworkRoute> GetBySubnetAndBoRouteGuid(System.Guid subnetFrom, System.Guid subnetTo, System.Guid boRouteID)
        {
            // Filters the cloned list outside the lock; an empty input gives an empty result.
            return Get(subnetFrom, subnetTo)
                .Where(o => o.BoRouteGuid == boRouteID)
                .ToList();
        }

        /// <summary>
        /// Gives the list of connections a subnet has
        /// </summary>
        /// <param name="subnet">Guid of the subnet from where the connection starts</param>
        /// <returns>a list of route not sorted by any criteria</returns>
        public IList<NetworkRoute> GetConnectedNetworkRoute(System.Guid subnet)
        {
            using (m_lock.ReadLock())
            {
                Dictionary<System.Guid, NetworkRoute> networkRouteByGuid = null;
                // Matches routes where the subnet is either endpoint.
                if (m_subnetAny.TryGetValue(subnet, out networkRouteByGuid) && networkRouteByGuid != null)
                    return networkRouteByGuid.Values
                        .Select(o => (NetworkRoute)o.Clone())
                        .ToList();

                return new List<NetworkRoute>();
            }
        }

        /// <summary>
        /// Provides the hierarchical route from two subnets
        /// The first one found is where the two ones converge
        /// </summary>
        public IList<System.Guid> GetHierarchicalRoute(System.Guid consumerSubnet, System.Guid sourceSubnet)
        {
            // A subnet to itself is a single-element route.
            if (consumerSubnet == sourceSubnet)
            {
                return new List<System.Guid>() { consumerSubnet };
            }

            List<System.Guid> sourceToTop;
            List<System.Guid> consumerToTop;
            // This locks on m_oValues rather than taking m_lock, so it only excludes other code
            // that locks the same object.
            lock (m_oValues)
            {
                sourceToTop = GetHierarchicalRoute_GetToTop(sourceSubnet);
                consumerToTop = GetHierarchicalRoute_GetToTop(consumerSubnet);
            }

            // Copy before reversing, because sourceToTop.Contains below still needs the consumer
            // chain in its original order.
            var consumerTopToUs = new List<System.Guid>(consumerToTop);
            consumerTopToUs.Reverse();

            var route = new List<System.Guid>();

            // Example: source chain S,P,T and consumer chain C,T give S,P,T, then C appended, so
            // the route is S,P,T,C. The walk stops at the first shared ancestor.
            foreach (var source in sourceToTop)
            {
                route.Add(source);

                if (consumerTopToUs.Contains(source))
                {
                    //converging point reached, stop.
                    break;
                }
            }

            // Appends the consumer-side subnets not already on the source chain, ordered from top
            // down to the consumer. With no common ancestor, the whole consumer chain follows the
            // whole source chain.
            route = route.Concat(consumerTopToUs.Where(net => !sourceToTop.Contains(net))).ToList();

            return route;
        }

        private void RaiseNetworkRoutesModified(object sender, System.EventArgs e)
        {
            // Copying to a local avoids a race with a concurrent unsubscribe between the null
            // check and the call.
            EventHandler<System.EventArgs> handler = NetworkRoutesModified;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Returns the subnet followed by each parent reached through a route with non-zero
        /// Properties. If several such routes leave one subnet, the first one GetWhere returns
        /// wins.
        /// </summary>
        private List<System.Guid> GetHierarchicalRoute_GetToTop(System.Guid subnet)
        {
            var calculatedRoute = new List<System.Guid>();
            calculatedRoute.Add(subnet);

            int subnetCount = 0;
            System.Guid lookupSubet = subnet;

            //Goes up in the hierarchy until null (or 1,000 levels)
            //At every iteration, we get to a bigger subnet
            for (NetworkRoute route = GetWhere(droute => droute.SubnetFrom == lookupSubet && droute.Properties != 0).FirstOrDefault();
                 route != null;
                 route = GetWhere(droute => droute.SubnetFrom == lookupSubet && droute.Properties != 0).FirstOrDefault())
            {
                calculatedRoute.Add(route.SubnetTo);

                //Iterate
                lookupSubet = route.SubnetTo;

                //security against stale setting with a circular route.
                if (++subnetCount > 1000)
                    throw new InvalidOperationException("NetworkRoute.GetToTop : more than 1000 iterations, assuming infinite loop");
            }
            return calculatedRoute;
        }

        #region Cache management inside lock

        /// <summary>
        /// An update removes the route by Id from every index entry and then adds it, so a route
        /// whose endpoints changed is re-indexed.
        /// </summary>
        protected override void OnUpdateLocked(NetworkRoute obj)
        {
            if (obj == null)
                return;

            DeleteByIdHelper(obj.Id, m_subnetFromTo);
            DeleteByIdHelper(obj.Id, m_subnetAny);
            OnAddLocked(obj);
        }

        private static void DeleteByIdHelper<TopKey>(System.Guid id, Dictionary<TopKey, Dictionary<System.Guid, NetworkRoute>> topDictio)
        {
            var emptied = new List<TopKey>();
            foreach (var pair in topDictio)
            {
                if (pair.Value != null && pair.Value.Remove(id) && pair.Value.Count == 0)
                    emptied.Add(pair.Key);
            }
            foreach (var topKey in emptied)
                topDictio.Remove(topKey);
        }

        private static void AddHelper<TopKey>(NetworkRoute obj, TopKey topKey, Dictionary<TopKey, Dictionary<System.Guid, NetworkRoute>> topDictio)
        {
            Dictionary<System.Guid, NetworkRoute> networkRouteByGuid = null;
            if (topDictio.TryGetValue(topKey, out networkRouteByGuid)
                && networkRouteByGuid != null)
            {
                // Overwrites by Id, so re-adding the same route does not create a duplicate.
                networkRouteByGuid[obj.Id] = obj;
            }
            else
            {
                networkRouteByGuid = new Dictionary<System.Guid, NetworkRoute>() { { obj.Id, obj } };
                topDictio[topKey] = networkRouteByGuid;
            }
        }

        protected override void OnAddLocked(NetworkRoute obj)
        {
            if (obj == null)
                return;

            AddHelper(obj, new GuidTuple(obj.SubnetFrom, obj.SubnetTo), m_subnetFromTo);
            AddHelper(obj, obj.SubnetFrom, m_subnetAny);
            AddHelper(obj, obj.SubnetTo, m_subnetAny);
        }

        private static void DeleteHelper<TopKey>(NetworkRoute obj, TopKey topKey, Dictionary<TopKey, Dictionary<System.Guid, NetworkRoute>> topDictio)
        {
            Dictionary<System.Guid, NetworkRoute> networkRouteByGuid = null;
            if (topDictio.TryGetValue(topKey, out networkRouteByGuid)
                && networkRouteByGuid != null)
            {
                networkRouteByGuid.Remove(obj.Id);
                // Empty inner dictionaries are removed so that lookups miss cleanly rather than
                // finding an empty set.
                if (networkRouteByGuid.Count == 0)
                    topDictio.Remove(topKey);
            }
        }

        protected override void OnDeleteLocked(NetworkRoute obj)
        {
            if (obj == null)
                return;

            DeleteHelper(obj, new GuidTuple(obj.SubnetFrom, obj.SubnetTo), m_subnetFromTo);
            DeleteHelper(obj, obj.SubnetFrom, m_subnetAny);
            DeleteHelper(obj, obj.SubnetTo, m_subnetAny);
        }

        /// <summary>
        /// Clears only the secondary indexes; the base class manages m_oValues.
        /// </summary>
        protected override void OnClearAllLocked()
        {
            m_subnetFromTo.Clear();
            m_subnetAny.Clear();
        }

        #endregion Cache management inside lock
    }
}
