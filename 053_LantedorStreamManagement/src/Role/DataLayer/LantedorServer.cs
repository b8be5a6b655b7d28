/*
 * Holds one streaming server's configuration and moves it between a database reader, value
 * sequences and DataRow objects, using table metadata that the static constructor builds once for
 * the type. Fill, GetValues, FillDataRow and Clone handle the same properties in the same order as
 * the DataMember Order numbers, and the WithoutId variants skip only Id, so a new property must be
 * added to each of them. Equality and hashing use only Id and Subnet. The address methods pick
 * either the private addresses or the single public address by comparing the caller's subnet with
 * Subnet, and GetRedirectionStrategyEndPoints adds endpoints read from the XML redirector
 * configuration.
 */
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Network;
using Lantedor.Net.Streaming;
using Lantedor.Security;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using IDataReader = Lantedor.StreamManagement.Role.DataLayer.Helpers.IDataReader;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    [DataObject]
    public class LantedorServer : IDataObject, ICloneable, IEquatable<LantedorServer>
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and set once by the static constructor; ColumnMapping,
        /// GetDataTable and TableName return these same objects rather than building new ones.
        /// </summary>
        private static readonly IEnumerable<SqlBulkCopyColumnMapping> s_columnMapping;
        private static readonly DataTable s_dataTable;
        /// <summary>
        /// Table layout used when GetDataTable is asked for no Id column.
        /// </summary>
        private static readonly DataTable s_dataTableWithoutId;
        private static readonly string s_tableName;
        /// <summary>
        /// Resolved on the first read of PublicEndPoint and then kept for the life of the instance,
        /// so a later change to PublicAddress does not change the endpoint; the thread-safe Lazy
        /// mode runs the lookup only once even under concurrent first reads.
        /// </summary>
        private readonly Lazy<IPEndPoint> m_publicEndPoint;

        #endregion

        #region properties

        /// <summary>
        /// The constructor sets this to true, and only Fill and Clone's initializer change it, so a
        /// server built in code counts as available until it is loaded from a row.
        /// </summary>
        [DataMember(Order = 1)]
        public bool Available { get; private set; }

        public IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping
        {
            get { return s_columnMapping; }
        }

        [PrivateKeyDataMember(Order = 2)]
        public Guid Id { get; set; }

        public object Identity
        {
            get { return Id; }
        }

        [DataMember(Order = 3)]
        public string MulticastInterface { get; set; }

        [DataMember(Order = 4)]
        public string Password { get; set; }

        /// <summary>
        /// Writing null or PhysicalAddress.None stores the text form of None. Reading a null or
        /// empty string gives None, and any other text goes through PhysicalAddress.Parse, which
        /// throws on text it cannot parse.
        /// </summary>
        public PhysicalAddress PhysicalAddressForMulticast
        {
            get
            {
                return !string.IsNullOrEmpty(MulticastInterface) ? PhysicalAddress.Parse(MulticastInterface) : PhysicalAddress.None;
            }

            set
            {
                if (value == null || Equals(value, PhysicalAddress.None))
                {
                    MulticastInterface = PhysicalAddress.None.ToString();
                }
                else
                {
                    MulticastInterface = value.ToString();
                }
            }
        }

        /// <summary>
        /// String form of PrivateAddressList used for storage: reading joins the entries with '|',
        /// and writing reparses the text and replaces the whole list.
        /// </summary>
        [DataMember(Order = 5)]
        public string PrivateAddresses
        {
            get { return PrivateAddressList.ToString(); }

            set { PrivateAddressList = PrivateAddressList.Parse(value); }
        }

        public PrivateAddressList PrivateAddressList { get; set; }

        [DataMember(Order = 6)]
        public int PrivatePort { get; set; }

        [DataMember(Order = 7)]
        public string PublicAddress { get; set; }

        /// <summary>
        /// Null when PublicAddress is empty, cannot be split into host and port, or its host does
        /// not resolve; the first read can block on a DNS lookup.
        /// </summary>
        public IPEndPoint PublicEndPoint
        {
            get { return m_publicEndPoint.Value; }
        }

        [DataMember(Order = 8)]
        public int RtspPort { get; set; }

        [DataMember(Order = 9)]
        public Guid Subnet { get; set; }

        [DataMember(Order = 10)]
        public int SupportedAgentTypes { get; set; }

        public string TableName
        {
            get { return s_tableName; }
        }

        [DataMember(Order = 11)]
        public int UdpPortMax { get; set; }

        [DataMember(Order = 12)]
        public int UdpPortMin { get; set; }

        [DataMember(Order = 13)]
        public string UserName { get; set; }

        [DataMember(Order = 14)]
        public int MaximumLiveStreams { get; set; }

        [DataMember(Order = 15)]
        public int MaximumPlaybackStreams { get; set; }

        [DataMember(Order = 16)]
        public bool IsProxy { get; set; }

        [DataMember(Order = 17)]
        public string RedirectorConfiguration { get; set; }

        public bool UsesIndex
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets live bandwidth soft limit counter
        /// </summary>
        [DataMember(Order = 18)]
        public decimal LiveBandwidthSoftLimit { get; set; }

        /// <summary>
        /// Gets or sets live bandwidth hard limit counter
        /// </summary>
        [DataMember(Order = 19)]
        public decimal LiveBandwidthHardLimit { get; set; }

        /// <summary>
        /// Gets or sets playback bandwidth soft limit counter
        /// </summary>
        [DataMember(Order = 20)]
        public decimal PlaybackBandwidthSoftLimit { get; set; }

        /// <summary>
        /// Gets or sets playback bandwidth hard limit counter
        /// </summary>
        [DataMember(Order = 21)]
        public decimal PlaybackBandwidthHardLimit { get; set; }

        /// <summary>
        /// Gets or sets UDP RTP Port
        /// </summary>
        [DataMember(Order = 22)]
        public int RtpPort { get; set; }

        [DataMember(Order = 23)]
        public string Version { get; set; }

        [DataMember(Order = 24)]
        public bool IsCommonBandwidthLimit { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the table layouts, column mapping and table name from the class's attributes
        /// once, before the type is first used.
        /// </summary>
        static LantedorServer()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof(LantedorServer));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(LantedorServer), false);
            s_columnMapping = DataMemberAttribute.GetColumnMapping(typeof(LantedorServer));
            s_tableName = DataObjectAttribute.GetTableName(typeof(LantedorServer));
        }

        /// <summary>
        /// Each instance starts available and with an empty address list, so PrivateAddresses and
        /// the address methods work before Fill runs; the endpoint lambda reads PublicAddress only
        /// when PublicEndPoint is first read, not here.
        /// </summary>
        public LantedorServer()
        {
            Available = true;
            m_publicEndPoint = new Lazy<IPEndPoint>(() => GetEndpoint(PublicAddress), true);
            PrivateAddressList = new PrivateAddressList();
        }

        #endregion

        #region Methods

        #region IDataAccessObject Members

        /// <summary>
        /// Reads ordinal 1 because Fill's column layout puts Available at 0 and Id at 1, so the
        /// reader must follow that same layout.
        /// </summary>
        public static Guid GetId(IDataReader reader)
        {
            return reader.GetGuid(1);
        }

        #endregion

        /// <summary>
        /// Two servers are equal when both Id and Subnet match. Every other property is ignored, so
        /// an edited copy of a server still equals the original.
        /// </summary>
        public bool Equals(LantedorServer other)
        {
            return Id == other.Id && Subnet == other.Subnet;
        }

        /// <summary>
        /// Reads columns strictly by position, 0 through 23, with the property of DataMember Order
        /// n read from ordinal n-1. The query that feeds this reader must select its columns in
        /// exactly this order, or values load into the wrong properties.
        /// </summary>
        public void Fill(IDataReader reader)
        {
            var nIndex = 0;

            Available = reader.GetBoolean(nIndex++);
            Id = reader.GetGuid(nIndex++);
            MulticastInterface = reader.GetString(nIndex++);
            Password = reader.GetString(nIndex++);
            // Goes through the PrivateAddresses setter, which replaces PrivateAddressList with the
            // parsed '|'-separated entries.
            PrivateAddresses = reader.GetString(nIndex++);
            PrivatePort = reader.GetInt32(nIndex++);
            PublicAddress = reader.GetString(nIndex++);
            RtspPort = reader.GetInt32(nIndex++);
            Subnet = reader.GetGuid(nIndex++);
            SupportedAgentTypes = reader.GetInt32(nIndex++);
            UdpPortMax = reader.GetInt32(nIndex++);
            UdpPortMin = reader.GetInt32(nIndex++);
            UserName = reader.GetString(nIndex++);
            MaximumLiveStreams = reader.GetInt32(nIndex++);
            MaximumPlaybackStreams = reader.GetInt32(nIndex++);
            IsProxy = reader.GetBoolean(nIndex++);
            RedirectorConfiguration = reader.GetString(nIndex++);
            LiveBandwidthSoftLimit = reader.GetDecimal(nIndex++);
            LiveBandwidthHardLimit = reader.GetDecimal(nIndex++);
            PlaybackBandwidthSoftLimit = reader.GetDecimal(nIndex++);
            PlaybackBandwidthHardLimit = reader.GetDecimal(nIndex++);
            RtpPort = reader.GetInt32(nIndex++);
            Version = reader.GetString(nIndex++);
            IsCommonBandwidthLimit = reader.GetBoolean(nIndex++);
        }

        /// <summary>
        /// Copies every persisted property. PrivateAddressList gets a new list built from the same
        /// entries, so adding or removing addresses on the clone leaves this instance alone. The
        /// clone has its own lazy public endpoint, which resolves again on first use.
        /// </summary>
        public object Clone()
        {
            return new LantedorServer
            {
                Available = Available,
                Id = Id,
                MulticastInterface = MulticastInterface,
                Password = Password,
                PrivateAddressList = new PrivateAddressList(PrivateAddressList.PrivateAddresses),
                PrivatePort = PrivatePort,
                PublicAddress = PublicAddress,
                RtspPort = RtspPort,
                Subnet = Subnet,
                SupportedAgentTypes = SupportedAgentTypes,
                UdpPortMax = UdpPortMax,
                UdpPortMin = UdpPortMin,
                UserName = UserName,
                MaximumLiveStreams = MaximumLiveStreams,
                MaximumPlaybackStreams = MaximumPlaybackStreams,
                IsProxy = IsProxy,
                RedirectorConfiguration = RedirectorConfiguration,
                LiveBandwidthSoftLimit = LiveBandwidthSoftLimit,
                LiveBandwidthHardLimit = LiveBandwidthHardLimit,
                PlaybackBandwidthSoftLimit = PlaybackBandwidthSoftLimit,
                PlaybackBandwidthHardLimit = PlaybackBandwidthHardLimit,
                RtpPort = RtpPort,
                Version = Version,
                IsCommonBandwidthLimit = IsCommonBandwidthLimit
            };
        }

        /// <summary>
        /// Returns resolved addresses for a caller on subnetSource. A caller on another subnet gets
        /// the one public address when PublicEndPoint resolves, and every other caller gets the
        /// private addresses. For example, with Subnet A, a request from subnet B and a
        /// PublicAddress that resolves, the result is that single IP; from subnet A, or when
        /// PublicAddress does not resolve, it is PrivateAddressList.IPAddresses.
        /// </summary>
        public IEnumerable<IPAddress> GetAddresses(Guid subnetSource)
        {
            // The subnet test comes first, so a caller on the same subnet never reads
            // PublicEndPoint and never triggers its one-time DNS lookup.
            if (subnetSource != Subnet && PublicEndPoint != null)
            {
                var publicIPAddress = new List<IPAddress>
                {
                    PublicEndPoint.Address
                };

                return publicIPAddress;
            }

            return PrivateAddressList.IPAddresses;
        }

        /// <summary>
        /// Returns the shared static layout, so callers receive the same DataTable instance every
        /// time.
        /// </summary>
        public DataTable GetDataTable(bool withId)
        {
            return withId ? s_dataTable : s_dataTableWithoutId;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal servers get equal hash
        /// codes; in an unchecked context the sum wraps on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode() + Subnet.GetHashCode();
        }

        /// <summary>
        /// Same as the two-argument overload, with the public address allowed.
        /// </summary>
        public IEnumerable<string> GetUnresolvedAddresses(Guid subnetSource)
        {
            return GetUnresolvedAddresses(subnetSource, false);
        }

        /// <summary>
        /// Returns address strings without resolving them. The private list is used when the caller
        /// asks for it, is on this server's subnet, or no PublicAddress is set; otherwise the
        /// result is the raw PublicAddress text. Unlike GetAddresses, this returns a PublicAddress
        /// even when it would not resolve.
        /// </summary>
        public IEnumerable<string> GetUnresolvedAddresses(Guid subnetSource, bool usePrivateAddress)
        {
            if (usePrivateAddress || subnetSource == Subnet || string.IsNullOrEmpty(PublicAddress))
            {
                return PrivateAddressList.Addresses;
            }

            var publicAddressList = new List<string>
            {
                PublicAddress
            };

            return publicAddressList;
        }

        /// <summary>
        /// Gets the endpoints of the advanced redirection strategies that match the kind of request.
        /// </summary>
        /// <exception cref="InvalidCastException">Throw if the server hasnt any valid redirection</exception>
        public List<EndPoint> GetRedirectionStrategyEndPoints(Guid subnetSource, bool usePrivateAddress, IFusionStreamUri requestUri)
        {
            // Returned empty when the public path applies or the configuration is not an advanced
            // redirection strategy; only the advanced path throws when no endpoint is found.
            var endPointRedirectionStrategyList = new List<EndPoint>();
            // Same test that GetUnresolvedAddresses uses to choose private addresses, so
            // redirection endpoints are offered only to callers that would get private addresses.
            if (usePrivateAddress || subnetSource == Subnet || string.IsNullOrEmpty(PublicAddress))
            {
                // The as-cast gives null when the deserialized object is not a
                // StreamRedirectionXml, which skips the advanced path just as a non-advanced
                // configuration does.
                var streamRedirectionXml = XmlBusinessObjectBase.Deserialize(RedirectorConfiguration, typeof(StreamRedirectionXml))
                                            as StreamRedirectionXml;

                if (streamRedirectionXml != null && streamRedirectionXml.IsAdvanceRedirectionStrategy)
                {
                    var redirectionStrategyConfigurationList = new List<RedirectionStrategyConfiguration>();

                    // Filter out redirection based on the kind of request

                    #region SORT

                    if (requestUri.Path.MediaType == StreamingType.Export ||
                        requestUri.Path.StreamingMode == StreamingMode.Export)
                    {
                        // Export is tested first, by media type or by streaming mode, so an export
                        // request uses only strategies with export trickling enabled, even when
                        // its mode is playback. A mode other than export, playback, live or
                        // multifocal live selects no strategy and ends in the exception below.
                        redirectionStrategyConfigurationList.AddRange(streamRedirectionXml.RedirectionStrategyList.Where(
                            s => s.ExportTricklingEnabled));
                    }
                    else if (requestUri.Path.StreamingMode == StreamingMode.Playback && requestUri.Path.MediaType != StreamingType.Export)
                    {
                        redirectionStrategyConfigurationList.AddRange(streamRedirectionXml.RedirectionStrategyList.Where(
                            s => s.PlaybackEnabled));
                    }
                    else if (requestUri.Path.StreamingMode == StreamingMode.Live || requestUri.Path.StreamingMode == StreamingMode.MultifocalLive)
                    {
                        redirectionStrategyConfigurationList.AddRange(streamRedirectionXml.RedirectionStrategyList.Where(
                            s => s.LiveEnabled));
                    }

                    #endregion SORT

                    foreach (var redirectionStrategy in redirectionStrategyConfigurationList)
                    {
                        // A strategy without its own network card address falls back to the
                        // server's addresses. In this branch that call always returns the private
                        // address strings, because the same condition chose the branch.
                        var networkCardIpAddresses = !string.IsNullOrEmpty(redirectionStrategy.NetworkCardIPAddress) ? Lantedor.Extensions.ObjectToList(redirectionStrategy.NetworkCardIPAddress) : (GetUnresolvedAddresses(subnetSource, usePrivateAddress).ToList());
                        foreach (var ipAddress in networkCardIpAddresses)
                        {
                            IPAddress ip;
                            // Only literal IP strings become endpoints, and host names are skipped
                            // without a lookup. Every endpoint uses the strategy's
                            // NetworkCardRtspPort, not the server's RtspPort.
                            if (IPAddress.TryParse(ipAddress, out ip))
                            {
                                endPointRedirectionStrategyList.Add(new IPEndPoint(ip,
                                    redirectionStrategy.NetworkCardRtspPort));
                            }
                        }
                    }

                    // For example, a live request against a configuration whose strategies all
                    // have LiveEnabled false, or whose addresses are all host names, reaches this
                    // point with no endpoints and throws.
                    if (endPointRedirectionStrategyList.Count == 0)
                    {
                        throw new InvalidCastException(string.Format("LantedorServer {0}: No valid redirection strategy found", Id));
                    }

                    return endPointRedirectionStrategyList;
                }
            }

            return endPointRedirectionStrategyList;
        }

        /// <summary>
        /// Yields the 24 persisted values in Fill's column order, with Id second; keep this in step
        /// with Fill and FillDataRow.
        /// </summary>
        public IEnumerable<object> GetValues()
        {
            yield return Available;
            yield return Id;
            yield return MulticastInterface;
            yield return Password;
            yield return PrivateAddresses;
            yield return PrivatePort;
            yield return PublicAddress;
            yield return RtspPort;
            yield return Subnet;
            yield return SupportedAgentTypes;
            yield return UdpPortMax;
            yield return UdpPortMin;
            yield return UserName;
            yield return MaximumLiveStreams;
            yield return MaximumPlaybackStreams;
            yield return IsProxy;
            yield return RedirectorConfiguration;
            yield return LiveBandwidthSoftLimit;
            yield return LiveBandwidthHardLimit;
            yield return PlaybackBandwidthSoftLimit;
            yield return PlaybackBandwidthHardLimit;
            yield return RtpPort;
            yield return Version;
            yield return IsCommonBandwidthLimit;
        }

        /// <summary>
        /// Same sequence as GetValues with Id left out, so each value after Available sits one
        /// position earlier.
        /// </summary>
        public IEnumerable<object> GetValuesWithoutId()
        {
            yield return Available;
            yield return MulticastInterface;
            yield return Password;
            yield return PrivateAddresses;
            yield return PrivatePort;
            yield return PublicAddress;
            yield return RtspPort;
            yield return Subnet;
            yield return SupportedAgentTypes;
            yield return UdpPortMax;
            yield return UdpPortMin;
            yield return UserName;
            yield return MaximumLiveStreams;
            yield return MaximumPlaybackStreams;
            yield return IsProxy;
            yield return RedirectorConfiguration;
            yield return LiveBandwidthSoftLimit;
            yield return LiveBandwidthHardLimit;
            yield return PlaybackBandwidthSoftLimit;
            yield return PlaybackBandwidthHardLimit;
            yield return RtpPort;
            yield return Version;
            yield return IsCommonBandwidthLimit;
        }

        public void SetIdentity(object identity)
        {
        }

        /// <summary>
        /// Writes by column name, so unlike Fill the column order does not matter, but every name
        /// must exist in the row's table or the DataRow indexer throws.
        /// </summary>
        public DataRow FillDataRow(DataRow dataRow)
        {
            dataRow["Available"] = Available;
            dataRow["Id"] = Id;
            dataRow["MulticastInterface"] = MulticastInterface;
            dataRow["Password"] = Password;
            dataRow["PrivateAddresses"] = PrivateAddresses;
            dataRow["PrivatePort"] = PrivatePort;
            dataRow["PublicAddress"] = PublicAddress;
            dataRow["RtspPort"] = RtspPort;
            dataRow["Subnet"] = Subnet;
            dataRow["SupportedAgentTypes"] = SupportedAgentTypes;
            dataRow["UdpPortMax"] = UdpPortMax;
            dataRow["UdpPortMin"] = UdpPortMin;
            dataRow["UserName"] = UserName;
            dataRow["MaximumLiveStreams"] = MaximumLiveStreams;
            dataRow["MaximumPlaybackStreams"] = MaximumPlaybackStreams;
            dataRow["IsProxy"] = IsProxy;
            dataRow["RedirectorConfiguration"] = RedirectorConfiguration;
            dataRow["LiveBandwidthSoftLimit"] = LiveBandwidthSoftLimit;
            dataRow["LiveBandwidthHardLimit"] = LiveBandwidthHardLimit;
            dataRow["PlaybackBandwidthSoftLimit"] = PlaybackBandwidthSoftLimit;
            dataRow["PlaybackBandwidthHardLimit"] = PlaybackBandwidthHardLimit;
            dataRow["RtpPort"] = RtpPort;
            dataRow["Version"] = Version;
            dataRow["IsCommonBandwidthLimit"] = IsCommonBandwidthLimit;

            return dataRow;
        }

        /// <summary>
        /// Same as FillDataRow but without the Id column, for rows whose table has no Id column.
        /// </summary>
        public DataRow FillDataRowWithoutId(DataRow dataRow)
        {
            dataRow["Available"] = Available;
            dataRow["MulticastInterface"] = MulticastInterface;
            dataRow["Password"] = Password;
            dataRow["PrivateAddresses"] = PrivateAddresses;
            dataRow["PrivatePort"] = PrivatePort;
            dataRow["PublicAddress"] = PublicAddress;
            dataRow["RtspPort"] = RtspPort;
            dataRow["Subnet"] = Subnet;
            dataRow["SupportedAgentTypes"] = SupportedAgentTypes;
            dataRow["UdpPortMax"] = UdpPortMax;
            dataRow["UdpPortMin"] = UdpPortMin;
            dataRow["UserName"] = UserName;
            dataRow["MaximumLiveStreams"] = MaximumLiveStreams;
            dataRow["MaximumPlaybackStreams"] = MaximumPlaybackStreams;
            dataRow["IsProxy"] = IsProxy;
            dataRow["RedirectorConfiguration"] = RedirectorConfiguration;
            dataRow["LiveBandwidthSoftLimit"] = LiveBandwidthSoftLimit;
            dataRow["LiveBandwidthHardLimit"] = LiveBandwidthHardLimit;
            dataRow["PlaybackBandwidthSoftLimit"] = PlaybackBandwidthSoftLimit;
            dataRow["PlaybackBandwidthHardLimit"] = PlaybackBandwidthHardLimit;
            dataRow["RtpPort"] = RtpPort;
            dataRow["Version"] = Version;
            dataRow["IsCommonBandwidthLimit"] = IsCommonBandwidthLimit;

            return dataRow;
        }

        /// <summary>
        /// Formats Id as 32 hex digits in hyphenated groups; the debug cache dump prints one of
        /// these per server.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString("D");
        }

        /// <summary>
        /// Splits the text into host and port with EndPointHelper.SplitAddress, then resolves the
        /// host. Each failing step (empty input, text that cannot be split, a host that cannot be
        /// resolved) returns null instead of throwing, so PublicEndPoint reports a failure as null.
        /// </summary>
        private static IPEndPoint GetEndpoint(string endpoint)
        {
            if (string.IsNullOrEmpty(endpoint))
            {
                return null;
            }

            string host;
            int port;

            if (!EndPointHelper.SplitAddress(endpoint, out host, out port))
            {
                return null;
            }

            var ipAddress = GetIpAddress(host);

            if (ipAddress == null)
            {
                return null;
            }

            return new IPEndPoint(ipAddress, port);
        }

        /// <summary>
        /// A literal address parses without any network access. Anything else is looked up in DNS,
        /// taking the first IPv4 result and falling back to the first result of any family; a
        /// lookup with no results gives null.
        /// </summary>
        private static IPAddress GetIpAddress(string hostNameOrAddress)
        {
            IPAddress ipAddress;

            if (!IPAddress.TryParse(hostNameOrAddress, out ipAddress))
            {
                try
                {
                    var hostIpAddresses = Dns.GetHostAddresses(hostNameOrAddress);

                    ipAddress = hostIpAddresses.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                ?? hostIpAddresses.FirstOrDefault();
                }
                catch (Exception)
                {
                    // Any lookup exception, such as one for an unknown host, becomes null, so
                    // resolution failures never escape PublicEndPoint.
                    ipAddress = null;
                }
            }

            return ipAddress;
        }

        #endregion
    }
}
