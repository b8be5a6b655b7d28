/*
 * Receives stream requests raised by a consumer interface (describe, get-parameter, setup and
 * announce) and answers each one through that same interface. Every request first passes an
 * availability check and, where it applies, the allowed-list or security-token checks. Describe,
 * get-parameter and setup run as continuation-based call flows that are submitted to a request
 * throttler; the throttler sends timeouts and failures to dedicated error handlers. The
 * constructor wires the event handlers, builds an audience-checking token validator for setup and
 * announce, builds a renewal validator that is rebuilt on each static configuration update, and
 * loads application settings that switch availability, load balancing and caches. Start and Stop
 * control listening, and debug commands print caches, configuration and recent route requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantedor.Configuration;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Network;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel.Publishing;
using Lantedor.StreamManagement.AgentManagement.LoadBalancing;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.Backward;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Diagnostics;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.StreamManagement.Role.Rtsp;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Platform.Security.Trust;
using Lantedor.Platform.Security.Utilities;
using System.IdentityModel.Tokens;
using Lantedor.Platform.Security.Claims;
using System.Security.Claims;
using Lantedor.Platform.Security.Authorization;
using Lantedor.Security;
using Lantedor.VideoSurveillance.DataModel.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.VideoSurveillance.Common;
using Lantedor.Concurrency;
using System.Threading.Tasks;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.RequestThrottling;
using Lantedor.Threading.Tasks;
using Lantedor.Utils;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role
{
    /// <summary>
    ///     This class allows the access and control of stream locator.
    /// </summary>
    public class StreamLocatorManager : IStreamLocatorManager, IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of the application configuration section. LoadApplicationConfiguration subscribes
        /// to its Changed event and Dispose unsubscribes from it, so both must look up the same
        /// name for the unhook to match the hook.
        /// </summary>
        public const string ConfigurationName = "MediaRouter";

        /// <summary>
        /// Upper bound on the inner setup attempts in the public SetupAsync. An attempt that yields
        /// a null RedirectionInfo moves on to the next one, while an exception ends the loop at
        /// once. After five null results, a generic "Unable to get redirection information" failure
        /// is sent.
        /// </summary>
        private const int MaxSetupRetryCount = 5;

        /// <summary>
        /// The audiences accepted by the setup/announce validator, together with the role's own
        /// redirector audience. GetParameterAsync also branches on these values to decide how a
        /// renewed token is produced. ValidateAnnounceSecurityToken additionally requires the
        /// announce audience.
        /// </summary>
        private const string MediaAccessTokenAudience = "lantedor://MediaAccessToken/";
        private const string MediaAnnounceAudience = "lantedor://MediaAnnounce/";
        private const string FusionStreamAudience = "lantedor://FusionStream/";
        private const string PtzAggregateStreamAudience = "lantedor://PtzAggregateStream/";
        /// <summary>
        /// Matched by prefix only in GetParameterAsync, because a redirector token's audience
        /// carries a role-specific suffix built by MediaRedirectorToken.GetAudienceName.
        /// </summary>
        private const string MediaRedirectorAudiencePrefix = "lantedor://MediaRedirector/";

        #endregion

        #region Member Fields

        /// <summary>
        /// Consulted only in OnDescriptionRequested; the AllowFrom debug command is the only code
        /// here that changes its contents.
        /// </summary>
        private readonly AddressAllowedList m_allowedList;
        private readonly IConfigurationManager m_configurationManager;
        private readonly IDataAccess m_dataAccess;
        /// <summary>
        /// Created from the application configuration in the constructor. Every describe,
        /// get-parameter and setup call flow goes through it. BeginExecute can throw
        /// TooManyRequestException synchronously, which is why each request handler catches that
        /// type separately.
        /// </summary>
        private readonly IRequestThrottler m_requestThrottler;
        private readonly IStreamRouteResolver m_routeResolver;
        private readonly ISdpResolver m_sdpResolver;
        private readonly IStaticConfigurationProvider m_staticConfigurationProvider;
        private readonly StreamSourceInfoGetter m_streamSourceInfoGetter;
        /// <summary>
        /// Built once in the constructor with an explicit audience list and the role's self issuer.
        /// It validates announce and setup tokens. The renewal path uses m_renewalTokenValidator
        /// instead.
        /// </summary>
        private readonly CustomIssuersSecurityTokenValidator m_tokenValidator;

        private readonly ServiceDomain m_serviceDomain;

        /// <summary>
        /// Not readonly because Dispose releases and clears it. OnApplicationConfigurationChanged
        /// replaces its load balancing algorithm and cache in place.
        /// </summary>
        private IAgentManager m_agentManager;

        private IStreamConsumerInterface m_consumerInterface;
        /// <summary>
        /// Holds the exception from the last failed Start or Stop and is surfaced through
        /// LastError. A successful Start or Stop clears it.
        /// </summary>
        private Exception m_contextError;
        private bool m_disposed;
        private bool m_isRunning;
        /// <summary>
        /// When false, every request and announce is answered with ServiceUnavailable. The
        /// constructor sets it to true, the configuration then overwrites it with ServiceAvailable,
        /// and ToggleLocatorEnabledStatus flips it until the next configuration change.
        /// </summary>
        private bool m_serviceAvailable;
        /// <summary>
        /// Set by Start. When false, announce and setup token validation accept requests without
        /// any token, and SetupAsync refuses federated streams whose remote stream locator reports
        /// secure communication.
        /// </summary>
        private bool m_secureCommunication;
        /// <summary>
        /// Renewal validator used only by GetParameterAsync. OnConfigurationChanged replaces it,
        /// and it is built with audience validation disabled because GetParameterAsync inspects the
        /// audience itself.
        /// </summary>
        private CustomIssuersSecurityTokenValidator m_renewalTokenValidator;
        /// <summary>
        /// Issuer identity for tokens this role signs. It is created in the constructor from the
        /// trust manager certificate and recreated in OnConfigurationChanged from the static
        /// configuration role certificate. Only the renewal validator picks up the recreated value.
        /// </summary>
        private TrustedIssuer m_selfTrustedIssuerIdentity;

        #endregion

        #region DebugCommands for Diagnostic tool API

        /// <summary>
        /// Deletes every StreamFilterAgent record through the data layer, which is the same store
        /// that ShowAllAgentCache lists.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ClearAgentCache",
            Description = "Clear cache containing lantedor services running redirection agents.")]
        internal void ClearAgentCache()
        {
            StringBuilder output = DebugMethodContext.Output;

            m_dataAccess.StreamFilterAgent.DeleteAll();

            output.AppendLine("Cache cleared!");
        }

        /// <summary>
        /// Empties the route resolver's cache through ClearCache on its RouteResolvingCache.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ClearRouteCache",
            Description = "Clear cache containing redirection routes.")]
        internal void ClearRouteCache()
        {
            StringBuilder output = DebugMethodContext.Output;

            m_routeResolver.RouteResolvingCache.ClearCache();

            output.AppendLine("Cache cleared!");
        }

        /// <summary>
        /// Prints the five entity groups in a fixed order. An exception from the data layer stops
        /// the dump at that point and appends the exception, so the sections already written stay
        /// in the output.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowAllConfigs",
            Description = "Show all entity configurations")]
        internal void ShowAllConfigs()
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                output.AppendLine("------ Stream Locators -----------");
                ShowAllStreamLocators(output);
                output.AppendLine();
                output.AppendLine("------ Subnets -------------------");
                ShowAllSubnets(output);
                output.AppendLine();
                output.AppendLine("------ Network Routes -----------");
                ShowAllNetworkRoutes(output);
                output.AppendLine();
                output.AppendLine("------ Lantedor Servers ----------");
                ShowAllLantedorServers(output);
                output.AppendLine();
                output.AppendLine("------ Stream Owners ----------");
                ShowAllStreamOwners(output);
            }
            catch (Exception ex)
            {
                output.AppendFormat("Impossible to show config due to this exception:\r\n\r\n{0}\r\n", ex);
            }
        }

        /// <summary>
        /// The route cache is null when IsRouteResolvingCacheEnabled is off, because
        /// OnApplicationConfigurationChanged drops the instance in that case.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowAllRouteCache",
            Description = "Show items from cache containing redirection routes.")]
        internal void ShowAllRouteCache()
        {
            StringBuilder output = DebugMethodContext.Output;
            if (m_routeResolver.RouteResolvingCache == null)
            {
                output.AppendLine("The media router cache is disabled.");
            }
            else
            {
                output.AppendLine(m_routeResolver.RouteResolvingCache.ToString());
            }
        }

        /// <summary>
        /// Lists the StreamFilterAgent records, numbering them from 1. An empty store prints a
        /// single line and returns.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowAllAgentCache",
            Description = "Show items from cache containing redirecting agents.")]
        internal void ShowAllAgentCache()
        {
            StringBuilder output = DebugMethodContext.Output;

            IList<StreamFilterAgent> agentList = m_dataAccess.StreamFilterAgent.GetAll();
            if(agentList.Count == 0)
            {
                output.AppendFormat("Cache is empty!");
                return;
            }

            output.AppendFormat("This cache contains agents that have redirected at one point a specific media stream in a specific subnet.\r\n");
            output.AppendFormat("Please note that the agent might not exist anymore on the specified LantedorServer.\r\n\r\n");

            int index = 1;
            foreach (var agent in agentList)
            {
                output.AppendFormat("Redirector Agent #{0}\r\n", index++);
                output.AppendFormat("\tOutputtedStream:   {0}\r\n", agent.OutputtedStreamUri);
                output.AppendFormat("\tSubnet:            {0}\r\n", agent.Subnet);
                output.AppendFormat("\tLantedorServer:     {0}\r\n", agent.LantedorServer);
                output.AppendFormat("\tLantedorServiceId:  {0}\r\n", agent.LantedorServiceId);
            }
        }

        /// <summary>
        /// Parses the id and then looks it up as a stream locator, owner, server, network route and
        /// subnet, in that order. The first match is printed with its related entities. A parse or
        /// lookup exception is printed and then also falls through to "Cannot find the specified
        /// entity".
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowConfig",
            Description = "Show specific entity configuration")]
        internal void ShowConfig(string configId)
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                var id = Guid.Parse(configId);

                var streamLocator = m_dataAccess.StreamLocator.Get(id);
                if (streamLocator != null)
                {
                    ShowStreamLocator(output, streamLocator);
                    return;
                }

                var streamOwner = m_dataAccess.StreamOwner.Get(id);
                if (streamOwner != null)
                {
                    ShowStreamOwner(output, streamOwner, true);
                    return;
                }

                var lantedorServer = m_dataAccess.LantedorServer.Get(id);
                if (lantedorServer != null)
                {
                    ShowLantedorServer(output, lantedorServer, true);
                    return;
                }

                var route = m_dataAccess.NetworkRoute.Get(id);
                if (route != null)
                {
                    ShowNetworkRoute(output, route, true);
                    return;
                }

                var subnet = m_dataAccess.Subnet.Get(id);
                if(subnet != null)
                {
                    ShowSubnet(output, subnet);
                    return;
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat("Exception occured: {0}\r\n", ex);
            }
            output.AppendLine("Cannot find the specified entity");
        }

        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowLastRouteRequestFilter",
            Description = "Filters the elements to be shown in the ShowLastRouteRequests command with the client private ip address")]
        internal void ShowLastRouteRequestFilter(string clientPrivateIp)
        {
            var output = DebugMethodContext.Output;
            if (string.IsNullOrEmpty(clientPrivateIp))
            {
                // reset the filter
                clientPrivateIp = IPAddress.Any.ToString();
            }

            IPAddress parsedIp;
            if (IPAddress.TryParse(clientPrivateIp, out parsedIp))
            {
                MediaRouterStatus.ClientIPFilter = parsedIp;
            }
            else
            {
                output.AppendLine("Invalid IP address. Please provide a valid client ip address");
            }

            if (MediaRouterStatus.ClientIPFilter.Equals(IPAddress.Any))
            {
                output.AppendLine("Filter: Disabled");
            }
            else
            {
                output.AppendLine("Filter: " + MediaRouterStatus.ClientIPFilter);
            }
        } 

        /// <summary>
        /// Prints MediaRouterStatus's recorded route requests, walking the list from its end so
        /// that entry (0) is the last element stored.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowLastRouteRequests",
            Description = "Show last route requests and the resulting route")]
        internal void ShowLastRouteRequests()
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                var statuses = MediaRouterStatus.GetLastRouteRequests();

                output.AppendLine("-----------------------------------------------------------------------------");
                output.AppendLine("This method shows the last route requested by client applications.");
                output.AppendLine("The first item in the list is the last route requested.");
                output.AppendLine("You can filter the results by a client IP address with the command ShowLastRouteRequestFilter.");

                if (MediaRouterStatus.IsFiltered)
                {
                    output.AppendFormat("STATUS: Filtered for client '{0}'\r\n", MediaRouterStatus.ClientIPFilter);
                }
                else
                {
                    output.AppendFormat("STATUS: Not filtered\r\n");
                }

                if (statuses.Count == 0)
                {
                    output.AppendLine("No route request found!");
                    return;
                }

                for (int i = 0; i < statuses.Count; i++)
                {
                    output.AppendLine("-----------------------------------------------------------------------------");
                    // Reverse index: with three statuses, i = 0, 1, 2 reads elements 2, 1, 0.
                    var status = statuses[statuses.Count - i - 1];
                    output.AppendFormat("Route request ({0})\r\n", i);
                    output.AppendLine(status.ToString().Tabify());
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat("Exception occured: {0}\r\n", ex);
            }
        }


        /// <summary>
        /// Prints the stop-redirection events, using the same reverse walk as ShowLastRouteRequests
        /// so that entry (0) is the last element stored.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowRedirectionStopped",
            Description = "Show the last redirection stopped by the MediaRouter")]
        internal void ShowRedirectionStopped()
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                output.AppendLine("-----------------------------------------------------------------------------");
                output.AppendLine("This method shows the last redirections stopped by the MediaRouter. This could ");
                output.AppendLine("happen when the MediaRouter detects that a stream must be redirected on a ");
                output.AppendLine("specific LantedorServer when the same stream might be already redirected on ");
                output.AppendLine("another LantedorServer.");
                output.AppendLine("-----------------------------------------------------------------------------");

                var stopRedirectionEvents = MediaRouterStatus.GetStopRedirectionEvents();
                if (stopRedirectionEvents.Count == 0)
                {
                    output.AppendLine("No event found!");
                    return;
                }
                for (int i = 0; i < stopRedirectionEvents.Count; i++)
                {
                    var stopRedirection = stopRedirectionEvents[stopRedirectionEvents.Count - i - 1];
                    output.AppendFormat("Redirection stopped event ({0})\r\n", i);
                    output.AppendLine(stopRedirection.ToString().Tabify());
                    output.AppendLine();
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat("Exception occured: {0}\r\n", ex);
            }
        }

        /// <summary>
        /// Builds a StreamRouteRequest by hand from string arguments and resolves it synchronously
        /// with GetStreamRoute. The shareability and transport choice match FillStreamRouteRequest:
        /// a non-live request is unshareable and limited to TcpInterleaved. A bad GUID or boolean
        /// throws, and the exception is printed instead of a route.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowRouteForRequest",
            Description = "Show the calculated stream route for the specified request.")]
        internal void ShowRouteForRequest(string streamUri, string clientSubnet, string networkTransport, string isLiveStream)
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                NetworkTransports consumerTransport;
                // The TryParse result is not checked, so an unrecognised transport string does not
                // stop the request from being built.
                Enum<NetworkTransports>.TryParse(networkTransport, true, out consumerTransport);

                bool isShareable = true;
                NetworkTransports routeSupportedTransport = NetworkTransports.Default; // Default == Udp | Tcp | Multicast
                if (!bool.Parse(isLiveStream))
                {
                    isShareable = false;
                    routeSupportedTransport = NetworkTransports.TcpInterleaved;     // Playback requests are not shareable. (At least in Fusion Stream v1.0)
                }
                StreamRouteRequest request =
                    new StreamRouteRequest(FusionStreamUriBuilder.Create(streamUri).Build(), string.Empty, "Invoked from DebugMethod")
                    {
                        ConsumerSubnet = Guid.Parse(clientSubnet),
                        ConsumerSupportedTransport = consumerTransport,
                        RouteSupportedTransport = routeSupportedTransport,
                        IsShareable = isShareable,
                    };

                output.AppendLine(m_routeResolver.GetStreamRoute(request).ToString());
            }
            catch (Exception ex)
            {
                output.AppendFormat("Impossible to resolve route for this request:\r\n{0}\r\n", ex);
            }
        }

        /// <summary>
        /// The URI path decides how wide the lookup is. With no valid collection id, all sources of
        /// the streaming mode are listed. With a collection id but no media type, the sources of
        /// that mode and collection are listed. With both, a single exact source is listed.
        /// SendStreamSourceList uses the same first two selections.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowStreamSource",
            Description = "Show the specified stream source info")]
        internal void ShowStreamSource(string sourceRtspUrl)
        {
            StringBuilder output = DebugMethodContext.Output;
            try
            {
                IFusionStreamUri uri = FusionStreamUriBuilder.Create(sourceRtspUrl).Build();
                IList<StreamSource> sourceList;
                if (!uri.Path.IsCollectionIdValid)
                {
                    sourceList = m_dataAccess.StreamSource.Get(uri.Path.StreamingMode);
                }
                else
                {
                    if (!uri.Path.IsMediaTypeValid)
                    {
                        sourceList = m_dataAccess.StreamSource.Get(uri.Path.StreamingMode, uri.Path.CollectionId);
                    }
                    else
                    {
                        sourceList = new List<StreamSource> { m_dataAccess.StreamSource.Get(uri.Path) };
                    }
                }
                if (sourceList == null)
                {
                    output.AppendLine("Cannot find stream source in DB!");
                }
                else
                {
                    output.AppendFormat("Count: {0}\r\n\r\n", sourceList.Count);
                    int index = 0;
                    foreach (var source in sourceList)
                    {
                        output.AppendFormat("Stream Source ({0})\r\n", ++index);
                        output.AppendFormat("\tId:               {0}\r\n", source.Id);
                        output.AppendFormat("\tSourceId:         {0}\r\n", source.SourceId);
                        output.AppendFormat("\tStreamType:       {0}\r\n", source.StreamType);
                        output.AppendFormat("\tElementaryId:     {0}\r\n", source.ElementaryId);
                        output.AppendFormat("\tStreamingMode:    {0}\r\n", source.StreamingMode);
                        output.AppendFormat("\tTransport:        {0}\r\n", source.Transport);
                        output.AppendFormat("\tStreamOwners:     {0}\r\n", source.StreamOwners);
                        output.AppendFormat("\tHash:             {0}\r\n", source.SourcePathHash);
                        output.AppendFormat("\tSDP:\r\n{0}\r\n\r\n", source.Sdp.Tabify().Tabify());
                    }
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat("Exception occured: {0}\r\n", ex);
            }
        }

        /// <summary>
        /// Flips m_serviceAvailable for testing. The next application configuration change or
        /// SynchronizeConfiguration overwrites the flipped value.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ToggleLocatorEnabledStatus",
            Description = "Enables or disables the stream locator.")]
        internal string ToggleLocatorEnabledStatus()
        {
            m_serviceAvailable = !m_serviceAvailable;

            return m_serviceAvailable ? "Stream Locator Enabled." : "Stream Locator Disabled.";
        }

        /// <summary>
        /// A parsable IP is added to the allowed list, and "all" (any case) clears the list. "none"
        /// adds IPAddress.None and IPAddress.IPv6None, which makes the list non-empty without
        /// naming any real client. Any other string is ignored and produces no output.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "AllowFrom",
             Description = "Adds the provides IP to the allowed list, enter 'All' to allow all request, enter 'none' to stop processing all request")]
        internal void AllowRequestFrom(string ip)
        {
            IPAddress address;
            if (IPAddress.TryParse(ip, out address))
            {
                m_allowedList.AddAddress(address);
                return;
            }

            if (String.Compare(ip, "all", true) == 0)
            {
                m_allowedList.Clear();
                return;
            }
            if (String.Compare(ip, "none", true) == 0)
            {
                m_allowedList.AddAddress(IPAddress.None);
                m_allowedList.AddAddress(IPAddress.IPv6None);
                return;
            }
        }

        /// <summary>
        /// ShowCurrentAllowedList treats an empty allowed list as "No Restriction" and otherwise
        /// prints each address.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "ShowCurrentAllowedList", Description = "Display the list of currently allowed addresses")]
        internal void ShowCurrentAllowedList()
        {
            var list = m_allowedList.GetAllAllowedAddresses();
            var output = DebugMethodContext.Output;
            output.AppendLine("List of blockedAddress");
            if (list.Count == 0)
            {
                output.AppendLine("No Restriction");
            }
            else
            {
                foreach (IPAddress address in list)
                {
                    output.AppendLine(address.ToString());
                }
            }
        }

        #region Helper functions for debug method

        /// <summary>
        /// Prints the locator id and every endpoint, joined with commas on one line.
        /// </summary>
        private static void ShowStreamLocator(StringBuilder output, StreamLocator streamLocator)
        {
            output.AppendFormat("Stream Locator\r\n");
            output.AppendFormat("\tId:              {0}\r\n", streamLocator.Id);
            output.AppendFormat("\tLocation:        {0}\r\n", string.Join(", ", streamLocator.AllEndPoints));
        }

        /// <summary>
        /// Prints the count and then each server without its related subnet.
        /// </summary>
        private void ShowAllLantedorServers(StringBuilder output)
        {
            var lantedorServers = m_dataAccess.LantedorServer.GetAll();
            output.AppendFormat("Count: {0}\r\n\r\n", lantedorServers.Count);
            foreach (var lantedorServer in lantedorServers)
            {
                ShowLantedorServer(output, lantedorServer);
            }
        }

        /// <summary>
        /// Prints the count and then each route without the subnets it links.
        /// </summary>
        private void ShowAllNetworkRoutes(StringBuilder output)
        {
            var routes = m_dataAccess.NetworkRoute.GetAll();
            output.AppendFormat("Count: {0}\r\n\r\n", routes.Count);
            foreach (var route in routes)
            {
                ShowNetworkRoute(output, route);
            }
        }

        /// <summary>
        /// The stream locator store returns keyed entries, so each entry's Value is printed.
        /// </summary>
        private void ShowAllStreamLocators(StringBuilder output)
        {
            var streamLocators = m_dataAccess.StreamLocator.GetAll();
            output.AppendFormat("Count: {0}\r\n\r\n", streamLocators.Count);
            foreach (var item in streamLocators)
            {
                ShowStreamLocator(output, item.Value);
            }
        }

        /// <summary>
        /// Prints the count and then each stream owner without its server details.
        /// </summary>
        private void ShowAllStreamOwners(StringBuilder output)
        {
            var streamOwners = m_dataAccess.StreamOwner.GetAll();
            output.AppendFormat("Count: {0}\r\n\r\n", streamOwners.Count);
            foreach (var streamOwner in streamOwners)
            {
                ShowStreamOwner(output, streamOwner);
            }
        }

        /// <summary>
        /// Prints the count and then each subnet.
        /// </summary>
        private void ShowAllSubnets(StringBuilder output)
        {
            var subnets = m_dataAccess.Subnet.GetAll();
            output.AppendFormat("Count: {0}\r\n\r\n", subnets.Count);
            foreach (var subnet in subnets)
            {
                ShowSubnet(output, subnet);
            }
        }

        /// <summary>
        /// The private addresses are joined one per line and indented with Tabify. With
        /// showRelatedConfigs set, the server's subnet is looked up and printed after it.
        /// </summary>
        private void ShowLantedorServer(StringBuilder output, LantedorServer lantedorServer, bool showRelatedConfigs = false)
        {
            output.AppendFormat("Lantedor Server\r\n");
            output.AppendFormat("\tId:               {0}\r\n", lantedorServer.Id);
            output.AppendFormat("\tPublic Address:   {0}\r\n", lantedorServer.PublicEndPoint);
            output.AppendFormat("\tPrivate Address:\r\n{0}",
                string.Join("\r\n", lantedorServer.PrivateAddressList.Addresses).Tabify());
            output.AppendFormat("\tSubnet:           {0}\r\n", lantedorServer.Subnet);
            output.AppendFormat("\tUdpPortRange:     {0}-{1}\r\n", lantedorServer.UdpPortMin, lantedorServer.UdpPortMax);
            output.AppendFormat("\tSupported:        {0}\r\n", lantedorServer.SupportedAgentTypes);
            if(showRelatedConfigs)
            {
                output.AppendLine();
                ShowSubnet(output, m_dataAccess.Subnet.Get(lantedorServer.Subnet));
            }
        }

        /// <summary>
        /// With showRelatedConfigs set, both endpoints of the route are printed: first SubnetFrom,
        /// then SubnetTo.
        /// </summary>
        private void ShowNetworkRoute(StringBuilder output, NetworkRoute route, bool showRelatedConfigs = false)
        {
            output.AppendFormat("Network Route\r\n");
            output.AppendFormat("\tId:               {0}\r\n", route.Id);
            output.AppendFormat("\tSubnetFrom:       {0}\r\n", route.SubnetFrom);
            output.AppendFormat("\tSubnetTo:         {0}\r\n", route.SubnetTo);
            output.AppendFormat("\tUsePrivateAddress:         {0}\r\n", route.UsePrivateAddress);
            output.AppendFormat("\tTransport:        {0}\r\n", route.Transport);

            if(showRelatedConfigs)
            {
                output.AppendLine();
                ShowSubnet(output, m_dataAccess.Subnet.Get(route.SubnetFrom));
                output.AppendLine();
                ShowSubnet(output, m_dataAccess.Subnet.Get(route.SubnetTo));
            }
        }

        /// <summary>
        /// With showRelatedConfigs set, this prints the owner's server with related configs, and
        /// that prints the server's subnet. ShowConfig on an owner therefore shows owner, then
        /// server, then subnet.
        /// </summary>
        private void ShowStreamOwner(StringBuilder output, StreamOwner streamOwner, bool showRelatedConfigs = false)
        {
            output.AppendFormat("Stream Owner\r\n");
            output.AppendFormat("\tId:               {0}\r\n", streamOwner.Id);
            output.AppendFormat("\tLantedorServer:    {0}\r\n", streamOwner.LantedorServer);
            output.AppendFormat("\tRTSP Port:        {0}\r\n", streamOwner.RtspPort);
            if (showRelatedConfigs)
            {
                output.AppendLine();
                ShowLantedorServer(output, m_dataAccess.LantedorServer.Get(streamOwner.LantedorServer), true);
            }
        }

        /// <summary>
        /// Prints the subnet's id, transport and the stream locator it belongs to. It never looks
        /// up related entities.
        /// </summary>
        private void ShowSubnet(StringBuilder output, Subnet subnet)
        {
            output.AppendFormat("Subnet\r\n");
            output.AppendFormat("\tId:              {0}\r\n", subnet.Id);
            output.AppendFormat("\tTransport:       {0}\r\n", subnet.Transport);
            output.AppendFormat("\tStreamLocator:   {0}\r\n", subnet.StreamLocator);
        }

        #endregion Helper functions for debug method

        #endregion

        #region Implementation of IStreamLocatorManager Interface

        /// <summary>
        /// Fixed component label, "Locator", independent of any state.
        /// </summary>
        public string ComponentName
        {
            get
            {
                return "Locator";
            }
        }

        /// <summary>
        /// True only after StartListen has returned without throwing. Stop and a failed Start both
        /// reset it to false.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_isRunning;
            }
        }

        /// <summary>
        /// The exception recorded by the last failed Start or Stop, or null once either succeeds.
        /// </summary>
        public Exception LastError
        {
            get
            {
                return (m_contextError != null) ? m_contextError : null;
            }
        }

        /// <summary>
        /// Assigned first in the constructor, because StreamSourceInfoGetter and the validators'
        /// setup paths log through it. Dispose disposes it.
        /// </summary>
        public IInstanceLogger Logger
        {
            get;
            set;
        }

        #endregion

        #region Construction / Destruction

        /// <summary>
        ///     Initializes the instance of the StreamLocator
        /// </summary>
        /// <param name="context">Context containing various classes used in the stream management.</param>
        public StreamLocatorManager(IStreamManagementContext context)
        {
            // The order matters here: Logger must exist before StreamSourceInfoGetter receives it,
            // and the context services must be copied before any handler that uses them can fire.
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_allowedList = new AddressAllowedList();

            var appConfiguration = ApplicationConfiguration.Instance;
            m_requestThrottler = new RequestThrottling.RequestThrottlerWithStatistics(appConfiguration);

            m_consumerInterface = context.StreamConsumerInterface;
            m_routeResolver = context.StreamRouteResolver;
            m_agentManager = context.AgentManager;
            m_sdpResolver = context.SdpResolver;
            m_dataAccess = context.DataAccess;
            m_configurationManager = context.ConfigurationManager;
            m_staticConfigurationProvider = context.StaticConfigurationProvider;
            m_serviceDomain = context.ServiceDomain;

            // Static configuration updates rebuild the renewal token validator. The explicit
            // OnConfigurationChanged call at the end of the constructor builds the first one.
            m_configurationManager.StaticConfigurationUpdated += OnConfigurationChanged;

            m_streamSourceInfoGetter = new StreamSourceInfoGetter(m_dataAccess, Logger);

            // Each handler casts the sender back to IStreamConsumerInterface and replies through
            // it. A sender that is not a consumer interface is ignored.
            m_consumerInterface.DescriptionRequested += OnDescriptionRequested;
            m_consumerInterface.GetParameterRequested += OnGetParameterRequested;
            m_consumerInterface.SetupRequested += OnSetupRequested;
            m_consumerInterface.AnnouncedReceived += OnAnnouncedReceived;

            // The self issuer lets the validator accept tokens signed with this role's own server
            // certificate, such as redirector tokens issued in GetParameterAsync.
            m_selfTrustedIssuerIdentity = TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(context.RoleId),
                                                               context.ServiceDomain.TrustManager.ServerCertificate);

            // The federation token handler is inserted at position 0 so that it is tried before
            // the builder's default handlers on media access and PTZ stream tokens.
            SecurityTokenHandlerConfigBuilder builder = new SecurityTokenHandlerConfigBuilder();
            builder.AllowedAudiences.Add(MediaRedirectorToken.GetAudienceName(context.RoleId));
            builder.AllowedAudiences.Add(MediaAccessTokenAudience);
            builder.AllowedAudiences.Add(MediaAnnounceAudience);
            builder.AllowedAudiences.Add(FusionStreamAudience);
            builder.AllowedAudiences.Add(PtzAggregateStreamAudience);
            builder.TokenHandlers.Insert(0, new SecurityCenterFederationTokenHandler(new[] { MediaAccessTokenDescriptor.FederationTokenHandler, PtzStreamAccessTokenDescriptor.FederationTokenHandler }));

            m_tokenValidator = new CustomIssuersSecurityTokenValidator(context.ServiceDomain.TrustManager, builder, "StreamLocatorManager");
            m_tokenValidator.SetCustomIssuer(m_selfTrustedIssuerIdentity);
            // Initialization is waited on synchronously, so a failure here makes the constructor
            // throw and no instance is produced.
            m_tokenValidator.InitializeAsync().WaitOrRethrow();
            // Set to true before LoadApplicationConfiguration runs; that call immediately replaces
            // the value with the configured ServiceAvailable.
            m_serviceAvailable = true;

            LoadApplicationConfiguration();

            // The handler ignores its arguments, so nulls are enough to build the initial renewal
            // validator.
            OnConfigurationChanged(null, null);
        }

        /// <summary>
        /// Standard dispose entry point: it releases managed resources through Dispose(true) and
        /// suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_disposed makes repeated calls no-ops. When disposing is false, only the flag is set.
        /// The consumer interface stops listening before its events are unhooked and it is
        /// disposed, so no new request reaches handlers whose dependencies are about to be
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    GlobalConfigurationManager.Instance.GetConfiguration(ConfigurationName).Changed -= OnApplicationConfigurationChanged;

                    if (m_consumerInterface != null)
                    {
                        m_consumerInterface.StopListen();

                        m_consumerInterface.DescriptionRequested -= OnDescriptionRequested;
                        m_consumerInterface.GetParameterRequested -= OnGetParameterRequested;
                        m_consumerInterface.SetupRequested -= OnSetupRequested;
                        m_consumerInterface.AnnouncedReceived -= OnAnnouncedReceived;

                        m_consumerInterface.Dispose();
                        m_consumerInterface = null;
                    }

                    m_configurationManager.StaticConfigurationUpdated -= OnConfigurationChanged;

                    if (m_agentManager != null)
                    {
                        m_agentManager.Dispose();
                        m_agentManager = null;
                    }

                    m_requestThrottler.Dispose();
                    Logger?.Dispose();
                    m_allowedList.Dispose();
                    m_tokenValidator?.Dispose();
                    m_renewalTokenValidator?.Dispose();
                }
                m_disposed = true;
            }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// The SDP is parsed into new or updated sources and deleted sources before the token is
        /// checked; the counts are only logged. After a valid token, owner and sources are stored
        /// and deletions applied. The reply is either an immediate empty multicast assignation or,
        /// when new sources exist, an asynchronous assignment answered in
        /// OnGetMulticastAssignation. Handled is set only when processing reaches the end.
        /// </summary>
        private void OnAnnouncedReceived(object sender, StreamAnnouncementEventArgs args)
        {
            var streamConsumerInterface = sender as IStreamConsumerInterface;
            if (streamConsumerInterface == null)
            {
                return;
            }

            if (!ValidateServiceAvailable(streamConsumerInterface, args.Context))
            {
                return;
            }

            List<StreamSource> streamSourceList;
            List<StreamSource> deletedStreams;
            GetStreamSourceListFromSdp(args.OwnerInfo, args.Sdp, Logger, out streamSourceList, out deletedStreams);
            Logger.TracePerformance("OnAnnouncedReceived: {0} StreamSources from {1}", streamSourceList?.Count, args.StreamOwner);

            Logger.TraceDebug("{0} streams announced.", streamSourceList?.Count);
            Logger.TraceDebug("{0} streams deleted.", deletedStreams?.Count);

            // With secure communication off, this check always passes. Otherwise a rejected token
            // gets an InvalidSecurityToken response, and nothing from the announce is stored.
            if (!ValidateAnnounceSecurityToken(args))
            {
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, "Invalid security token", args.Context);
                return;
            }

            if (streamSourceList != null
                && streamSourceList.Count > 0)
            {
                // The announcing owner is written before its sources, so the stored sources never
                // refer to an owner that is missing from the data layer.
                m_configurationManager.UpdateStreamOwner(args.StreamOwner.ObjectToList());
                m_configurationManager.UpdateStreamSource(streamSourceList);
            }

            if (deletedStreams != null
                && deletedStreams.Count > 0)
            {
                // Deletions are scoped to the announcing owner's id, so an announce cannot remove
                // sources that another owner registered.
                m_configurationManager.RemoveStreamSourcesBySpecificOwner(args.StreamOwner.Id, deletedStreams);
            }

            // No new or updated source means there is nothing to assign, so the announce is
            // acknowledged with an empty multicast array right away.
            if (streamSourceList == null || streamSourceList.Count == 0)
            {
                Logger.TraceDebug("Sending the describe response immediately, because there was no new or updated stream source in the announce");
                streamConsumerInterface.SendAnnounceResponse(new MulticastAssignation[] { }, args.Context);
            }
            else
            {
                // The async callback only receives an IAsyncResult, so the consumer interface and
                // request context travel in this state object so the response can be sent later.
                var asyncState = new MulticastAssignationAsyncState()
                {
                    StreamConsumerInterface = streamConsumerInterface,
                    Context = args.Context
                };
                m_configurationManager.BeginAssignMulticastAddresses(args.Context, streamSourceList, OnGetMulticastAssignation, asyncState);
            }
            args.Handled = true;
        }

        /// <summary>
        /// Copies availability from configuration. The load balancing algorithm is replaced only
        /// when its type differs from the configured one, so an unchanged setting keeps the current
        /// instance and its state. Values other than NoLoadBalancing and RoundRobin leave it
        /// untouched. The agent cache and route cache are created or dropped to match their flags,
        /// and each new cache starts empty.
        /// </summary>
        private void OnApplicationConfigurationChanged(object sender, System.EventArgs e)
        {
            var config = ApplicationConfiguration.Instance;
            m_serviceAvailable = config.ServiceAvailable;

            if (config.GetLantedorServerLoadBalancingAlgorithm() == ApplicationConfiguration.LoadBalancingAlgorithm.NoLoadBalancing
                && !(m_agentManager.LoadBalancingAlgorithm is NoLoadBalancing))
            {
                m_agentManager.LoadBalancingAlgorithm = new NoLoadBalancing();
            }
            else if (config.GetLantedorServerLoadBalancingAlgorithm() == ApplicationConfiguration.LoadBalancingAlgorithm.RoundRobin
                && !(m_agentManager.LoadBalancingAlgorithm is RoundRobinLoadBalancing))
            {
                m_agentManager.LoadBalancingAlgorithm = new RoundRobinLoadBalancing();
            }

            if (config.IsLantedorServerCacheEnabled && m_agentManager.AgentCache == null)
            {
                m_agentManager.AgentCache = new AgentCache(m_dataAccess);
            }
            else if (!config.IsLantedorServerCacheEnabled && m_agentManager.AgentCache != null)
            {
                m_agentManager.AgentCache = null;
            }

            if(!config.IsRouteResolvingCacheEnabled && m_routeResolver.RouteResolvingCache != null)
            {
                m_routeResolver.RouteResolvingCache = null;
            }
            else if(config.IsRouteResolvingCacheEnabled && m_routeResolver.RouteResolvingCache == null)
            {
                m_routeResolver.RouteResolvingCache = new RouteResolving.RouteResolvingCache(m_configurationManager);
            }
        }

        /// <summary>
        /// Builds a fresh renewal validator from the current role id and role certificate. The
        /// adjustments handler goes at position 0 and the federation handler at position 1, and
        /// audience checks are disabled because GetParameterAsync branches on the audience itself.
        /// The new validator is fully initialized before it is swapped in, and the old one is
        /// disposed only after the swap.
        /// </summary>
        private void OnConfigurationChanged(object sender, System.EventArgs e)
        {
            SecurityTokenHandlerConfigBuilder builder = new SecurityTokenHandlerConfigBuilder();

            m_selfTrustedIssuerIdentity = TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(m_staticConfigurationProvider.RoleId),
                m_staticConfigurationProvider.RoleCertificate);

            SecurityCenterFederationAdjustmentsTokenHandler adjustmentsTokenHandler = new SecurityCenterFederationAdjustmentsTokenHandler(m_selfTrustedIssuerIdentity);

            builder.TokenHandlers.Insert(0, adjustmentsTokenHandler);
            builder.TokenHandlers.Insert(1, new SecurityCenterFederationTokenHandler(new[] { MediaAccessTokenDescriptor.FederationTokenHandler, PtzStreamAccessTokenDescriptor.FederationTokenHandler }));
            builder.ValidateAudience = false;

            CustomIssuersSecurityTokenValidator newValidator = new CustomIssuersSecurityTokenValidator(m_serviceDomain.TrustManager, builder, "StreamLocatorManager");
            newValidator.SetCustomIssuer(m_selfTrustedIssuerIdentity);
            newValidator.InitializeAsync().WaitOrRethrow();

            CustomIssuersSecurityTokenValidator oldValidator = m_renewalTokenValidator;

            m_renewalTokenValidator = newValidator;

            oldValidator?.Dispose();
        }

        /// <summary>
        /// Availability is checked first. A blocked public address is logged and the method returns
        /// without sending any response. A URI missing either a collection id or a media type is
        /// answered synchronously with a source list. Otherwise DescribeAsync runs through the
        /// throttler, and the captured request lets the error callback record the status.
        /// </summary>
        private void OnDescriptionRequested(object sender, RouteRequestEventArgs requestEventArgs)
        {
            var streamConsumerInterface = sender as IStreamConsumerInterface;
            if(streamConsumerInterface == null)
            {
                return;
            }

            if (!ValidateServiceAvailable(streamConsumerInterface, requestEventArgs))
            {
                return;
            }

            StreamRouteRequest request = null;

            try
            {
                Logger.TraceContextInformation(requestEventArgs.Context.DebugContext, "Description requested => IP='{0}', FusionStreamUri='{1}'",
                    requestEventArgs.PublicAddress, requestEventArgs.FusionStreamUri);

                if (m_allowedList.IsBlocked(requestEventArgs.PublicAddress))
                {
                    Logger.TraceContextInformation(requestEventArgs.Context.DebugContext, "Description requested => The request could not be processed because the IP:{0} is not allowed"
                        , requestEventArgs.PublicAddress);
                    return;
                }

                var fusionStreamUri = requestEventArgs.FusionStreamUri;

                // For example, a URI that carries only a streaming mode, or a mode and a
                // collection without a media type, is treated as a listing request instead of a
                // stream description.
                if (!fusionStreamUri.Path.IsCollectionIdValid || !fusionStreamUri.Path.IsMediaTypeValid)
                {
                    SendStreamSourceList(streamConsumerInterface, fusionStreamUri.Uri, requestEventArgs.Context);
                }
                else
                {
                    request = BuildEmptyStreamRouteRequest(fusionStreamUri, requestEventArgs);

                    ThrottleRequest(DescribeAsync(request, streamConsumerInterface, requestEventArgs), request.IsFederatedStream,
                        ex =>
                        {
                            HandleDescribeError(streamConsumerInterface, requestEventArgs, request, ex);
                        },
                        () =>
                        {
                            HandleRequestTimeoutError(streamConsumerInterface, requestEventArgs);
                        });
                }
            }
            catch (TooManyRequestException)
            {
                HandleTooManyRequestError(streamConsumerInterface, requestEventArgs);
            }
            catch (Exception ex)
            {
                HandleDescribeError(streamConsumerInterface, requestEventArgs, request, ex);
            }
        }

        /// <summary>
        /// EndAssignMulticastAddresses is called before the availability check, so the asynchronous
        /// assignment is completed even if the service became unavailable meanwhile. Any failure,
        /// including a bad cast of the state, is answered with Failed. The null-conditional guards
        /// the case where the failure happened before the interface was read.
        /// </summary>
        private void OnGetMulticastAssignation(IAsyncResult asyncResult)
        {
            IStreamConsumerInterface consumerInterface = null;
            IMediaRouterRequestContext context = null;
            try
            {
                MulticastAssignationAsyncState asyncState = (MulticastAssignationAsyncState)asyncResult.AsyncState;
                consumerInterface = asyncState.StreamConsumerInterface;
                context = asyncState.Context;

                IList<MulticastAssignation> multicastAssignationList = m_configurationManager.EndAssignMulticastAddresses(asyncResult);
                if (!ValidateServiceAvailable(consumerInterface, context))
                {
                    return;
                }

                consumerInterface.SendAnnounceResponse(multicastAssignationList, context);
            }
            catch (Exception ex)
            {
                consumerInterface?.SendErrorResponse(RouteRequestErrorCode.Failed, ex.ToString(), context);
            }
        }

        /// <summary>
        /// Handles token renewal. Unlike setup, there is no token check and no allowed-list check
        /// before throttling; the token is validated inside GetParameterAsync with the renewal
        /// validator. TooManyRequestException thrown by BeginExecute gets its own error response.
        /// </summary>
        private void OnGetParameterRequested(object sender, RouteRequestEventArgs e)
        {
            var streamConsumerInterface = sender as IStreamConsumerInterface;

            StreamRouteRequest streamRouteRequest = null;
            try
            {
                if (streamConsumerInterface == null || !ValidateServiceAvailable(streamConsumerInterface, e))
                {
                    return;
                }

                Logger.TraceInformation("GetParameter requested => IP='{0}', FusionStreamUri='{1}'",
                    e.PublicAddress, e.FusionStreamUri);

                var fusionStreamUri = e.FusionStreamUri;
                streamRouteRequest = BuildEmptyStreamRouteRequest(fusionStreamUri, e);

                ThrottleRequest(GetParameterAsync(e, streamRouteRequest, streamConsumerInterface), streamRouteRequest.IsFederatedStream,
                    ex =>
                    {
                        HandleGetParameterRequestError(ex, e, streamConsumerInterface, streamRouteRequest);
                    },
                    () =>
                    {
                        HandleRequestTimeoutError(streamConsumerInterface, e);
                    });
            }
            catch (TooManyRequestException)
            {
                HandleTooManyRequestError(streamConsumerInterface, e);
            }
            catch (Exception ex)
            {
                HandleGetParameterRequestError(ex, e, streamConsumerInterface, streamRouteRequest);
            }
        }

        /// <summary>
        /// The setup token is validated synchronously before throttling. A successful validation
        /// writes OriginalAuthorizedEntity, RequestorIdentity and SecurityTokenValidity into the
        /// request, which the setup flow carries forward.
        /// </summary>
        private void OnSetupRequested(object sender, RouteRequestEventArgs e)
        {
            var streamConsumerInterface = sender as IStreamConsumerInterface;

            StreamRouteRequest streamRouteRequest = null;
            try
            {
                if (streamConsumerInterface == null || !ValidateServiceAvailable(streamConsumerInterface, e))
                {
                    return;
                }

                Logger.TraceInformation("Setup requested => IP='{0}', FusionStreamUri='{1}'", e.PublicAddress, e.FusionStreamUri);

                var fusionStreamUri = e.FusionStreamUri;
                streamRouteRequest = BuildEmptyStreamRouteRequest(fusionStreamUri, e);

                if (!ValidateSetupSecurityToken(streamRouteRequest))
                {
                    streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, "Invalid security token", e.Context);
                    return;
                }

                ThrottleRequest(SetupAsync(e, streamRouteRequest, streamConsumerInterface), streamRouteRequest.IsFederatedStream,
                    ex =>
                    {
                        HandleSetupRequestError(ex, e, streamConsumerInterface, streamRouteRequest);
                    },
                    () =>
                    {
                        HandleRequestTimeoutError(streamConsumerInterface, e);
                    });
            }
            catch (TooManyRequestException)
            {
                HandleTooManyRequestError(streamConsumerInterface, e);
            }
            catch (Exception ex)
            {
                HandleSetupRequestError(ex, e, streamConsumerInterface, streamRouteRequest);
            }
        }

        #endregion

        /// <summary>
        /// Encryption key streams are never shareable: older URIs mark them in ElementaryId, and
        /// any URI can mark them in MediaType. The source is guessed for URIs older than
        /// MultipleStreamOwner and looked up exactly for newer ones. An X-UniqueStream attribute on
        /// the first SDP media decides the result, "true" meaning not shareable. Without a hint,
        /// only live streams count as shareable, so playback becomes TcpInterleaved in
        /// FillStreamRouteRequest.
        /// </summary>
        public bool IsShareableStream(IFusionStreamUri fusionStreamUri)
        {
            if (((FusionStreamUriVersion)fusionStreamUri.Path.UriVersion < FusionStreamUriVersion.MultipleStreamOwner
                    && fusionStreamUri.Path.ElementaryId == StreamingType.EncryptionKey)
                || fusionStreamUri.Path.MediaType == StreamingType.EncryptionKey)
            {
                return false;
            }

            StreamSource node = null;
            if ((FusionStreamUriVersion)fusionStreamUri.Path.UriVersion < FusionStreamUriVersion.MultipleStreamOwner)
            {
                node = m_streamSourceInfoGetter.WildGuessTheRightStreamingSource(m_dataAccess.StreamSource, fusionStreamUri);
            }
            else
            {
                node = m_dataAccess.StreamSource.Get(fusionStreamUri.Path);
            }
            
            if (node != null)
            {
                SessionDescriptor sdpRemote = SessionDescriptor.Parse(node.Sdp);
                if (sdpRemote?.Media != null && sdpRemote.Media[0].Attributes.ContainsKey("X-UniqueStream"))
                {
                    // bool.Parse accepts only "true" or "false" (any case), so any other attribute
                    // value throws to the caller.
                    return !bool.Parse(sdpRemote.Media[0].Attributes["X-UniqueStream"]);
                }
            }

            // If no hints found on stream and from remote system, we assume that live streams are the only supported shareable streams
            return fusionStreamUri.Path.StreamingMode == StreamingMode.Live;
        }

        /// <summary>
        /// Same rule as the URI overload, but it works on the SDP already attached to a resolved
        /// node and skips the encryption key test. SetupAsync uses it for federated streams after
        /// the source info has been fetched.
        /// </summary>
        public bool IsShareableStream(StreamSourceNode node)
        {
            var sdp = node.Sdp;
            if (sdp != null
                && sdp.Media != null
                && sdp.Media[0].Attributes.ContainsKey("X-UniqueStream"))
            {
                return !bool.Parse(sdp.Media[0].Attributes["X-UniqueStream"]);
            }

            // If no hints found on stream and from remote system, we assume that live streams are the only supported shareable streams
            return node.Source.StreamingMode == StreamingMode.Live;
        }

        /// <summary>
        /// A stream counts as encrypted only when the first SDP media carries X-EncryptedStream and
        /// the attribute parses as true. A missing SDP, a missing media list or an absent attribute
        /// all give false.
        /// </summary>
        public bool IsEncryptedStream(StreamSourceNode node)
        {
            var sdp = node.Sdp;
            return sdp != null
                && sdp.Media != null
                && sdp.Media[0].Attributes.ContainsKey("X-EncryptedStream")
                && bool.Parse(sdp.Media[0].Attributes["X-EncryptedStream"]);
        }

        /// <summary>
        /// Only the first stream locator of the node is consulted. A node without locators, or
        /// whose locator is not in the data layer, is treated as not secure.
        /// </summary>
        public bool IsRemoteSystemSecure(StreamSourceNode node)
        {
            if (node.StreamLocatorIds.Any())
            {
                var remoteStreamLocator = m_dataAccess.StreamLocator.Get(node.StreamLocatorIds.First());
                return remoteStreamLocator?.SecureCommunication ?? false;
            }
            return false;
        }

        /// <summary>
        /// Returns the agent manager's XML status and also traces it at debug level when a logger
        /// is present.
        /// </summary>
        public string DisplayStatus()
        {
            string statusMessage = m_agentManager.GetXmlStatus();

            if (Logger != null)
            {
                Logger.TraceDebug(statusMessage);
            }

            return statusMessage;
        }

        public string GetStatusMessage()
        {
            var sb = new StringBuilder();

            return sb.ToString();
        }

        /// <summary>
        /// Handles a setup request and sends the setup response to the consumer.
        /// </summary>
        /// <param name="routeRequestEventArgs">The route request event arguments.</param>
        /// <param name="request">The request.</param>
        /// <param name="streamConsumerInterface">The stream consumer interface.</param>
        /// <returns></returns>
        public IEnumerator<IContinuation> SetupAsync(RouteRequestEventArgs routeRequestEventArgs, StreamRouteRequest request, IStreamConsumerInterface streamConsumerInterface)
        {
            // Fills subnet, shareability, cookie and owner before anything else, because the node
            // built below and the owner check both read the rewritten URI. A failure of the fill
            // task is rethrown by EndContinuation and reaches the throttler's error callback,
            // which calls HandleSetupRequestError.
            var fillContinuation = Callflow.CreateContinuation(FillStreamRouteRequest(request, routeRequestEventArgs));
            yield return fillContinuation;

            fillContinuation.EndContinuation();

            // Builds a stream source node for the requested URI, carrying the URI's stream
            // locators, so that GetStreamSourceInfoAsync can attach the source SDP used by the
            // shareability, encryption and secure-remote checks below.
            var streamRoute = new StreamRoute(request.IsShareable, request.RouteSupportedTransport);
            var node = (StreamSourceNode)StreamRouteNodeBuilder.BuildStreamNode(streamRoute, request.FusionStreamUri.SourceType, request.FusionStreamUri, Guid.Empty);
            node.StreamLocatorIds = request.FusionStreamUri.StreamLocators;

            // The builder is handed to GetStreamSourceInfoAsync, which can adjust it. The URI is
            // rebuilt from it only after that call completes without an exception.
            var builder = FusionStreamUriBuilder.Create(request.FusionStreamUri);

            Guid streamOwner;
            // A local, non-empty owner id that is not in the data layer ends the flow here, after
            // an error response has been sent.
            if(!IsOwnerExist(routeRequestEventArgs, request, streamConsumerInterface, out streamOwner))
            {
                yield break;
            }

            var getStreamSourceContinuation = Callflow.CreateContinuation(m_streamSourceInfoGetter.GetStreamSourceInfoAsync(node, streamOwner, builder));
            yield return getStreamSourceContinuation;

            // The inner try unwraps an AsyncException so that the typed catches below see the real
            // exception. An AsyncException without an inner exception is swallowed, and setup
            // continues with the URI unchanged.
            try
            {
                try
                {
                    getStreamSourceContinuation.EndContinuation();
                    request.FusionStreamUri = builder.Build();
                }
                catch (AsyncException ex)
                {
                    if (ex.InnerException != null)
                    {
                        throw ex.InnerException;
                    }
                }
            }
            catch (StreamNotFoundException ex)
            {
                // Each typed failure maps to its own response: missing stream and missing owner
                // give Failed, unsupported stream gives EncryptedStreamNotSupported. Each one also
                // records the error in MediaRouterStatus before the flow ends.
                Logger.Info?.Trace(new TraceEntry(ex, $"Setup requested => StreamNotFoundException occured for URI: {ex.StreamSource}."));
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed,
                    $"Setup requested => StreamNotFoundException occured: {ex}", routeRequestEventArgs.Context);
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                yield break;
            }
            catch (StreamOwnerNotFoundException ex)
            {
                Logger.Warning?.Trace(new TraceEntry(ex, $"Setup requested => StreamOwnerNotFoundException occured for URI: {ex.StreamSource}."));
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed,
                    $"Setup requested => StreamOwnerNotFoundException occured: {ex}", routeRequestEventArgs.Context);
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                yield break;
            }
            catch (StreamNotSupportedException ex)
            {
                Logger.Info?.Trace(new TraceEntry(ex, $"Setup requested => StreamNotSupportedException occured for URI: {ex.StreamSource}."));
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.EncryptedStreamNotSupported,
                    $"Setup requested => StreamNotSupportedException occured: {ex}", routeRequestEventArgs.Context);
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                yield break;
            }
            catch (Exception ex)
            {
                Logger.Warning?.Trace(new TraceEntry(ex, "Setup requested => Exception occured ..."));
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed,
                    $"Setup requested => Exception occured: {ex}", routeRequestEventArgs.Context);
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                yield break;
            }

            // For federated streams, shareability is recomputed from the remote SDP. An
            // unshareable stream that already has a cookie gets a newly generated one in place of
            // the incoming value. A secure remote system is refused when this locator was started
            // without secure communication.
            if (node.IsFederatedStream)
            {
                request.IsShareable = IsShareableStream(node);
                if (!request.IsShareable && request.FusionStreamUri.Cookie != Guid.Empty)
                {
                    var anotherBuilder = FusionStreamUriBuilder.Create(request.FusionStreamUri);
                    anotherBuilder.QueryBuilder.Cookie = Guid.NewGuid();
                    request.FusionStreamUri = anotherBuilder.Build();
                }

                if (!m_secureCommunication && IsRemoteSystemSecure(node))
                {
                    string message = TLanguage.GetString(268435864);
                    streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.RemoteSystemSecure, message, routeRequestEventArgs.Context);
                    yield break;
                }
            }

            // The encryption check applies only to RTSP contexts, live mode and clients older than
            // FeatureVersions.StreamEncryption. Other contexts and modes skip it entirely.
            var rtspContext = routeRequestEventArgs.Context as RtspRequestContext;
            if (rtspContext != null
                && request.FusionStreamUri.Path.StreamingMode == StreamingMode.Live
                && rtspContext.Request.Header.ClientVersion < FeatureVersions.StreamEncryption
                && IsEncryptedStream(node))
            {
                string message = TLanguage.GetString(268435865);
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.EncryptedStreamNotSupported, message, routeRequestEventArgs.Context);
                yield break;
            }

            // Each attempt resets the status so that the recorded route and consumer input
            // describe only that attempt. A non-null RedirectionInfo sends the setup response and
            // ends the flow. For example, three null results followed by a success produce one
            // response on the fourth attempt.
            for (int retryIndex = 0; retryIndex < MaxSetupRetryCount; ++retryIndex)
            {
                //Since we're retrying, we have to reset the status.
                request.Status.ResetStatus();

                var continuation = Callflow.CreateContinuation(SetupAsync(routeRequestEventArgs, request));
                yield return continuation;

                try
                {
                    continuation.EndContinuation();
                    var redirectionInfo = (RedirectionInfo)continuation.Result;
                    if (redirectionInfo != null)
                    {
                        if (Logger.IsInformationEnabled)
                        {
                            Logger.TraceInformation(new TraceEntry
                            {
                                Message = "Setup requested => Send successfull setup response...",
                                DetailedMessage = $"Transport='{redirectionInfo.NetworkTransports}'\r\nUris:\r\n{string.Join("\r\n", redirectionInfo.FusionStreamUri)}"
                            });
                        }

                        MediaRouterStatus.AddRouteRequestStatus(request.Status);

                        streamConsumerInterface.SendSetupResponse(redirectionInfo.FusionStreamUri, redirectionInfo.NetworkTransports,
                            redirectionInfo.Certificate, redirectionInfo.SecurityToken, redirectionInfo.SecurityTokenValidity, 
                            routeRequestEventArgs.Context, routeRequestEventArgs.RequestVersion,
                            redirectionInfo.TargetVersion, redirectionInfo.ConsumerSubnet);
                        
                        yield break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions end the loop without a retry. An AsyncException wrapping
                    // LantedorServerUnavailableException is reported with its message, and
                    // InvalidTokenException maps to InvalidSecurityToken. Any other exception,
                    // including other AsyncExceptions, falls through to the generic Failed
                    // response.
                    if (ex is AsyncException)
                    {
                        var asyncException = ex as AsyncException;
                        if (asyncException.InnerException is LantedorServerUnavailableException)
                        {
                            ex = asyncException.InnerException;

                            string message = $"Setup requested => {ex.Message}";

                            Logger.TraceInformation(ex, message);
                            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, message + "\r\n" + ex, routeRequestEventArgs.Context);
                            MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                            yield break;
                        }
                    }
                    else if (ex is InvalidTokenException)
                    {
                        var exception = ex as InvalidTokenException;
                        Logger.TraceWarning(new TraceEntry()
                        {
                            Message = $"Setup requested => Unable to get token from remote system",
                            DetailedMessage = exception.Error
                        });
                        streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, $"Setup requested => Unable to get token from remote system: {exception.Error}", routeRequestEventArgs.Context);
                        MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                        yield break;
                    }

                    Logger.TraceWarning(new TraceEntry(ex, "Setup requested => Exception occured...")
                    {
                        DetailedMessage = $"Client Address:{routeRequestEventArgs.PublicAddress}\r\nRequested Uri:{routeRequestEventArgs.FusionStreamUri}"
                    });
                    streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, $"Setup requested => Exception occured: {ex}", routeRequestEventArgs.Context);
                    MediaRouterStatus.AddRouteRequestStatusError(request.Status, ex.ToString());

                    yield break;
                }
            }

            // Reached only when every attempt yielded a null RedirectionInfo without throwing.
            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, "Setup requested => Unable to get redirection information", routeRequestEventArgs.Context);
            MediaRouterStatus.AddRouteRequestStatusError(request.Status, "Unable to get redirection information");
        }

        /// <summary>
        /// Always outputs the URI's owner id. Federated streams and an empty owner pass without a
        /// lookup. A local owner id missing from the data layer sends the error response itself and
        /// returns false, so the caller only has to stop.
        /// </summary>
        private bool IsOwnerExist(RouteRequestEventArgs routeRequestEventArgs, StreamRouteRequest request, IStreamConsumerInterface streamConsumerInterface, out Guid streamOwner)
        {
            streamOwner = request.FusionStreamUri.StreamOwner;

            if (request.FusionStreamUri.IsFederatedStream)
                return true;

            if (streamOwner != Guid.Empty && m_dataAccess.StreamOwner.Get(streamOwner) == null)
            {
                Logger.Warning?.Trace(new TraceEntry($"Setup requested => Stream owner not found occured for URI: {request.FusionStreamUri}."));
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed,
                    $"Setup requested => Stream owner not found occured for URI {request.FusionStreamUri}", routeRequestEventArgs.Context);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the running state and stores the secure flag before listening, so that token
        /// checks use the new mode from the first request. IsRunning becomes true only if an
        /// interface exists and StartListen succeeds. After Dispose the interface is null, so Start
        /// does nothing and IsRunning stays false.
        /// </summary>
        public void Start(int rtspPort, bool secure)
        {
            try
            {
                m_isRunning = false;
                m_contextError = null;
                m_secureCommunication = secure;
                if (m_consumerInterface != null)
                {
                    m_consumerInterface.StartListen(rtspPort, secure);
                    m_isRunning = true;
                }
            }
            catch(Exception ex)
            {
                m_contextError = ex;
                throw;
            }
        }

        /// <summary>
        /// Clears the running flag and the last error only when an interface exists and StopListen
        /// succeeds. A failure is recorded in LastError and rethrown.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (m_consumerInterface != null)
                {
                    m_consumerInterface.StopListen();
                    m_isRunning = false;
                    m_contextError = null;
                }
            }
            catch(Exception ex)
            {
                m_contextError = ex;
                throw;
            }
        }

        /// <summary>
        /// Marks the service unavailable and then rereads configuration, which restores
        /// availability from ServiceAvailable and realigns load balancing and caches.
        /// </summary>
        public void SynchronizeConfiguration()
        {
            m_serviceAvailable = false;
            OnApplicationConfigurationChanged(this, System.EventArgs.Empty);
        }

        #region Static Methods

        /// <summary>
        /// Guarantees at least one media entry. X-StreamOwners is always overwritten and formatted
        /// for the client's request version, while the multicast address and transport are added
        /// only when absent. For playback or PTZ without a chosen owner, one extra media is
        /// appended per owner, with a control URI naming that owner. For example, two owners turn
        /// one media entry into three.
        /// </summary>
        private static void AddCustomStreamSourceInfoToSdp(IStreamRoute streamRoute, IFusionStreamUri fusionStreamUri, SessionDescriptor sdp, Version requestVersion)
        {
            StreamSourceNode streamSource = GetStreamSourceFromRoute(streamRoute);

            if (sdp.Media.Count == 0)
            {
                sdp.Media.Add(new MediaDescriptor());
            }

            sdp.Media[0].Attributes["X-StreamOwners"] = streamSource.StreamOwners.ToString(requestVersion);

            if (!sdp.Media[0].Attributes.ContainsKey("X-MulticastAddress"))
            {
                sdp.Media[0].Attributes.Add("X-MulticastAddress", streamSource.MulticastAddress.ToString());
            }

            if (!sdp.Media[0].Attributes.ContainsKey("Transport"))
            {
                sdp.Media[0].Attributes.Add("Transport", streamSource.OutputTransport.ToString());
            }

            // Playback/Ptz federation addition, provided only one source
            if (fusionStreamUri.Path.StreamingMode == StreamingMode.Playback
                || fusionStreamUri.Path.StreamingMode == StreamingMode.Ptz)
            {
                if (fusionStreamUri.StreamOwner == Guid.Empty)
                {
                    foreach (var hostInformation in streamSource.StreamOwners)
                    {
                        var builder = FusionStreamUriBuilder.Create(fusionStreamUri);
                        builder.QueryBuilder.StreamOwner = hostInformation.OwnerId;
                        MediaDescriptor newMedia = new MediaDescriptor
                        {
                            Attributes =
                            {
                                {"control", builder.Build().ToString()},
                                {"X-OwnerType", ((int) hostInformation.OwnerType).ToString(CultureInfo.InvariantCulture)},
                                {"X-FedHops", hostInformation.FederationDepth.ToString(CultureInfo.InvariantCulture)},
                            }
                        };
                        sdp.Media.Add(newMedia);
                    }
                }
            }
        }

        /// <summary>
        /// For playback only, this removes federated owners (FederationDepth above 0) that have
        /// playback disabled; local owners at depth 0 are kept. Ids are collected first and removed
        /// afterwards instead of editing the collection while it is enumerated. DescribeAsync runs
        /// it before the SDP is built, so removed owners get no per-owner media entry.
        /// </summary>
        private static void CleanNoPlaybackFederationSource(IStreamRoute streamRoute, IFusionStreamUri fusionStreamUri)
        {
            // if no playback many streams, then remove the federated stream with playback disable
            if (fusionStreamUri.Path.StreamingMode == StreamingMode.Playback)
            {
                var streamSource = GetStreamSourceFromRoute(streamRoute);

                List<Guid> ownersToRemove = new List<Guid>();
                foreach (var hostInformation in streamSource.StreamOwners)
                {
                    if (hostInformation.FederationDepth > 0
                        && !hostInformation.EnablePlayback)
                    {
                        ownersToRemove.Add(hostInformation.OwnerId);
                    }
                }

                if (ownersToRemove.Any())
                {
                    streamSource.StreamOwners.RemoveStreamOwners(ownersToRemove);
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when the route has no StreamSource node, so
        /// callers depend on every resolved route containing one.
        /// </summary>
        private static StreamSourceNode GetStreamSourceFromRoute(IStreamRoute streamRoute)
        {
            return (StreamSourceNode) streamRoute.Nodes.First(o => o.Type == StreamRouteNodeType.StreamSource);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the request, resolves the route asynchronously, prunes non-playback federated
        /// owners, resolves the SDP, adds the custom source attributes and sends the description.
        /// Any exception rethrown by EndContinuation leaves the flow and reaches
        /// HandleDescribeError through the throttler callback.
        /// </summary>
        private IEnumerator<IContinuation> DescribeAsync(StreamRouteRequest request, IStreamConsumerInterface streamConsumerInterface, RouteRequestEventArgs routeRequestEventArgs)
        {
            var fillContinuation = Callflow.CreateContinuation(FillStreamRouteRequest(request, routeRequestEventArgs));
            yield return fillContinuation;

            fillContinuation.EndContinuation();

            Logger.TraceInformation("DescribeAsync - GetStreamRouteAsync");
            var continuation = Callflow.CreateContinuation(m_routeResolver.GetStreamRouteAsync(request, routeRequestEventArgs));
            yield return continuation;

            continuation.EndContinuation();
            Logger.TraceInformation("DescribeAsync - got stream route.");

            var streamRoute = (IStreamRoute)continuation.Result;

            CleanNoPlaybackFederationSource(streamRoute, request.FusionStreamUri);

            var sdp = m_sdpResolver.ResolveSdp(streamRoute);
            AddCustomStreamSourceInfoToSdp(streamRoute, request.FusionStreamUri, sdp, routeRequestEventArgs.RequestVersion);
            streamConsumerInterface.SendDescriptionResponse(sdp.ToString(), routeRequestEventArgs.Context);
        }

        /// <summary>
        /// Copies only what the consumer supplied: session, transport, addresses, token and client
        /// certificate. Subnet, route transport, shareability and owner are left for
        /// FillStreamRouteRequest, which every call flow runs first.
        /// </summary>
        private StreamRouteRequest BuildEmptyStreamRouteRequest(IFusionStreamUri fusionStreamUri, RouteRequestEventArgs request)
        {
            return new StreamRouteRequest(fusionStreamUri, request.Session, request.Context.DebugContext)
            {
                ConsumerSupportedTransport = request.Transport,
                ConsumerPrivateAddress = request.PrivateAddress,
                ConsumerPublicAddress = request.PublicAddress,
                IsFederatedStream = fusionStreamUri.IsFederatedStream,
                SecurityToken = request.SecurityToken,
                ClientCertificate = request.ClientCertificate
            };
        }

        /// <summary>
        /// For unshareable streams, the transport narrows to TcpInterleaved and a cookie is added
        /// if missing, so the URI identifies a dedicated session. The owner is captured before the
        /// federated rewrite, so request.StreamOwner keeps the original id even when it is cleared
        /// from the URI. For a federated URI with an owner, a local owner loses the URI's stream
        /// locators and a remote owner is dropped from the URI.
        /// </summary>
        private async Task FillStreamRouteRequest(StreamRouteRequest request, RouteRequestEventArgs requestArgs)
        {
            var consumerSubnet = await GetConsumerSubnet(request.FusionStreamUri, requestArgs);
            Guid subnetToConsider = consumerSubnet;
            bool isShareableStream = true;
            NetworkTransports outputTransport = NetworkTransports.Default; // Default == Udp | Tcp | Multicast
            if (!IsShareableStream(request.FusionStreamUri))
            {
                isShareableStream = false;
                outputTransport = NetworkTransports.TcpInterleaved;     // Playback requests are not shareable. (At least in Fusion Stream v1.0)

                FusionStreamUriBuilder builder = FusionStreamUriBuilder.Create(request.FusionStreamUri);
                if (builder.QueryBuilder.Cookie == Guid.Empty)
                {
                    builder.QueryBuilder.Cookie = Guid.NewGuid();
                }
                request.FusionStreamUri = builder.Build();
            }

            var streamOwner = request.FusionStreamUri.StreamOwner;

            if (request.FusionStreamUri.IsFederatedStream)
            {
                if (request.FusionStreamUri.HasStreamOwner)
                {
                    FusionStreamUriBuilder builder = FusionStreamUriBuilder.Create(request.FusionStreamUri);
                    if(IsLocalStreamOwner(request.FusionStreamUri.StreamOwner))
                    {
                        builder.QueryBuilder.StreamLocators = Enumerable.Empty<Guid>();
                    }
                    else
                    {
                        builder.QueryBuilder.StreamOwner = Guid.Empty;
                    }
                    request.FusionStreamUri = builder.Build();
                }
            }

            request.ConsumerSubnet = subnetToConsider;
            request.RouteSupportedTransport = outputTransport;
            request.IsShareable = isShareableStream;
            request.StreamOwner = streamOwner;
        }

        /// <summary>
        /// Subnet precedence: the URI's consumer subnet, then the subnet from the request,
        /// discarded if unknown to the data layer. If still empty, the subnet is looked up by
        /// address, preferring the private or public address according to
        /// UsePrivateAddressForSubnet and falling back to the other when null. For example, an
        /// unknown URI subnet with public-first settings resolves from the public address.
        /// </summary>
        private async Task<Guid> GetConsumerSubnet(IFusionStreamUri fusionStreamUri, RouteRequestEventArgs routeRequest)
        {
            var subnetToConsider = fusionStreamUri.ConsumerSubnet;
            if (subnetToConsider == Guid.Empty)
            {
                subnetToConsider = routeRequest.SubnetId;
            }

            if (subnetToConsider != Guid.Empty && m_dataAccess.Subnet.Get(subnetToConsider) == null)
            {
                subnetToConsider = Guid.Empty;
            }

            if (subnetToConsider == Guid.Empty)
            {
                IPAddress address;
                if (ApplicationConfiguration.Instance.UsePrivateAddressForSubnet)
                {
                    address = routeRequest.PrivateAddress ?? routeRequest.PublicAddress;
                }
                else
                {
                    address = routeRequest.PublicAddress ?? routeRequest.PrivateAddress;
                }
                subnetToConsider = await m_staticConfigurationProvider.GetRelatedSubnet(address);
            }

            return subnetToConsider;
        }

        /// <summary>
        /// Renews the client's token. The renewal validator checks proof of possession against the
        /// client certificate, and with no certificate the proof check fails. The token's audience
        /// then selects how the new token is produced. A media access or PTZ token for a non-secure
        /// locator yields an empty token and certificate with MaxValue validity.
        /// </summary>
        private IEnumerator<IContinuation> GetParameterAsync(RouteRequestEventArgs routeRequestEventArgs, StreamRouteRequest request, IStreamConsumerInterface streamConsumerInterface)
        {
            var fillContinuation = Callflow.CreateContinuation(FillStreamRouteRequest(request, routeRequestEventArgs));
            yield return fillContinuation;

            fillContinuation.EndContinuation();

            IFusionStreamUri fusionStreamUri = request.FusionStreamUri;
            string clientCertificate = routeRequestEventArgs.ClientCertificate;

            var result = m_renewalTokenValidator.ResolveIdentity(routeRequestEventArgs.SecurityToken, requiredProof => !string.IsNullOrEmpty(clientCertificate) ?
                SecurityTokenValidator.IsMatch(new X509Certificate2(Convert.FromBase64String(clientCertificate)), requiredProof) : false);

            if (!result.Success)
            {
                Logger.TraceWarning(new TraceEntry
                {
                    Message = "Token renewal requested => Error validating security token",
                    DetailedMessage = $"Error = '{result.Error}', Context = '{routeRequestEventArgs.Context}', IP = '{routeRequestEventArgs.PublicAddress}', FusionStreamUri = '{routeRequestEventArgs.FusionStreamUri}'"
                });

                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, $"Invalid security token: {result.Error}", routeRequestEventArgs.Context);
                yield break;
            }

            // Defaults returned when no new token is issued: empty token, empty certificate and a
            // validity with no end.
            string securityToken = string.Empty;
            string certificate = string.Empty;
            DateTime validUntil = DateTime.MaxValue;

            // Derives effective claims and reads the authorized entity claim; First throws if that
            // claim is missing. Only a stream locator using secure communication triggers a
            // federated token request, and its certificate is returned with the new token.
            if (result.UserToken.HasAudience(MediaAccessTokenAudience))
            {
                var claims = MediaAccessTokenDescriptor.CreateEffectiveClaims(result.UserIdentity);
                var authClaim = claims.Claims.First(claim => claim.Type == EntityAccessTokenRequest.AuthorizedEntityClaimType);
                var originalAuthorizedEntity = new Guid(authClaim.Value);

                var streamLocator = m_dataAccess.StreamLocator.Get(fusionStreamUri.StreamLocators.First());

                if (streamLocator.SecureCommunication)
                {
                    certificate = streamLocator.Certificate;

                    var federatedAccessTokenContinuation = Callflow.CreateContinuation(m_staticConfigurationProvider.GetFederationSecurityToken(
                        streamLocator.Id, originalAuthorizedEntity, false));
                    yield return federatedAccessTokenContinuation;

                    federatedAccessTokenContinuation.EndContinuation();

                    // A null result or a non-null error description means the remote system
                    // refused. That answer is sent as InvalidSecurityToken and no token is issued.
                    var tokenResult = ((EntityAccessTokenResponse)federatedAccessTokenContinuation.Result).GetResult(originalAuthorizedEntity);
                    if (tokenResult != null && tokenResult.ErrorDescription == null)
                    {
                        string federatedToken = tokenResult.Token;

                        // A redirector server id claim selects a full-privileged federated token
                        // bound to that server. Otherwise a client federated token is created that
                        // carries the effective claims.
                        if (claims.HasClaim(c => c.Type == MediaAccessTokenDescriptor.RedirectorServerIdClaimType))
                        {
                            var redirectorServerId = claims.GetGuidClaim(MediaAccessTokenDescriptor.RedirectorServerIdClaimType);
                            securityToken = MediaAccessTokenDescriptor.CreateFullPrivilegedFederatedToken(federatedToken, originalAuthorizedEntity,
                                tokenResult.ValidityStart, tokenResult.ValidityEnd, redirectorServerId, null, m_serviceDomain.ServerCertificate,
                                m_staticConfigurationProvider.RoleId);
                        }
                        else
                        {
                            securityToken = MediaAccessTokenDescriptor.CreateClientFederatedToken(federatedToken, originalAuthorizedEntity,
                                tokenResult.ValidityStart, tokenResult.ValidityEnd, claims, m_serviceDomain.ServerCertificate, m_staticConfigurationProvider.RoleId);
                        }

                        validUntil = tokenResult.ValidityEnd;
                    }
                    else
                    {
                        Logger.TraceWarning(new TraceEntry
                        {
                            Message = "Token renewal requested => Unable to get token from remote system",
                            DetailedMessage = tokenResult?.ErrorDescription
                        });
                        streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, $"Token renewal requested => Unable to get token from remote system: {tokenResult?.ErrorDescription}", routeRequestEventArgs.Context);
                        yield break;
                    }
                }
            }
            else if (result.UserToken.HasAudience(PtzAggregateStreamAudience))
            {
                // The PTZ path uses the URI's collection id as the entity in the federation
                // request and passes true where the media access path passes false. The first
                // returned token is wrapped the same way as in the media access branch.
                var streamLocator = m_dataAccess.StreamLocator.Get(fusionStreamUri.StreamLocators.First());
                if (streamLocator.SecureCommunication)
                {
                    certificate = streamLocator.Certificate;

                    Guid ptzAgent = request.FusionStreamUri.Path.CollectionId;

                    var securityTokenContinuation = Callflow.CreateContinuation(
                        m_staticConfigurationProvider.GetFederationSecurityToken(streamLocator.Id, ptzAgent, true));
                    yield return securityTokenContinuation;

                    securityTokenContinuation.EndContinuation();

                    var response = ((SecurityCenterAccessTokenResponse)securityTokenContinuation.Result);

                    if (response != null && response.Success)
                    {
                        string rawToken = response.Tokens.First().Token;

                        if (result.UserIdentity.HasClaim(c => c.Type == MediaAccessTokenDescriptor.RedirectorServerIdClaimType))
                        {
                            var redirectorServerId = result.UserIdentity.GetGuidClaim(MediaAccessTokenDescriptor.RedirectorServerIdClaimType);
                            securityToken = MediaAccessTokenDescriptor.CreateFullPrivilegedFederatedToken(rawToken, ptzAgent,
                                response.ValidFrom, response.ValidUntil, redirectorServerId, null, m_serviceDomain.ServerCertificate,
                                m_staticConfigurationProvider.RoleId);
                        }
                        else
                        {
                            securityToken = MediaAccessTokenDescriptor.CreateClientFederatedToken(rawToken, ptzAgent,
                                response.ValidFrom, response.ValidUntil, result.UserIdentity, m_serviceDomain.ServerCertificate, m_staticConfigurationProvider.RoleId);
                        }

                        validUntil = response.ValidUntil;
                    }
                    else
                    {
                        Logger.TraceWarning(new TraceEntry
                        {
                            Message = "Token renewal requested => Unable to get token from remote system",
                            DetailedMessage = response?.ErrorDescription
                        });
                        streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, $"Token renewal requested => Unable to get token from remote system: {response?.ErrorDescription}", routeRequestEventArgs.Context);
                        yield break;
                    }
                }
            }
            else if (result.UserToken.HasAudienceWithPrefix(MediaRedirectorAudiencePrefix))
            {
                // A redirector token is reissued for the same source and destination servers,
                // signed with the role certificate and bound to the source server's certificate.
                // The destination's certificate is returned with it, and validUntil comes from
                // IssueToken.
                Guid redirectingLantedorServerId = MediaRedirectorToken.GetSourceServerFromClaims(result.UserIdentity);
                Guid redirectedLantedorServerId = MediaRedirectorToken.GetDestinationServerFromToken(result.UserToken);

                certificate = m_staticConfigurationProvider.GetCertificate(redirectedLantedorServerId);
                string tempCertificate = m_staticConfigurationProvider.GetLantedorServerCertificate(redirectingLantedorServerId);
                securityToken = MediaRedirectorToken.IssueToken(m_staticConfigurationProvider.RoleCertificate, m_staticConfigurationProvider.RoleId, redirectingLantedorServerId, new X509Certificate2(Convert.FromBase64String(tempCertificate)), redirectedLantedorServerId, out validUntil);
            }
            else
            {
                // Any other audience is refused, and the audiences found on the token are listed
                // in both the trace and the error response.
                Logger.TraceWarning(new TraceEntry
                {
                    Message = "Token renewal requested => Unexpected token audience " + result.UserToken.GetAudiences().StringJoin(";"),
                });

                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.InvalidSecurityToken, $"Token renewal requested => Unexpected token audience " + result.UserToken.GetAudiences().StringJoin(";"), routeRequestEventArgs.Context);
                yield break;
            }

            // The status is recorded only when a renewed response is about to be sent; every
            // failure path above has already exited.
            MediaRouterStatus.AddRouteRequestStatus(request.Status);

            streamConsumerInterface.SendGetParameterResponse(certificate, securityToken, validUntil, routeRequestEventArgs.Context);
        }

        /// <summary>
        /// Each announced media becomes one or more candidate sources. Each candidate needs
        /// X-StreamUrl. X-Delete puts it in the deletion list, X-AssociationUrl makes an
        /// association entry with its other fields cleared, and Transport makes a full entry with
        /// the media SDP and owner. Anything else is skipped with a warning. The HashSet collapses
        /// candidates that StreamSource equality treats as the same.
        /// </summary>
        private void GetStreamSourceListFromSdp(StreamOwnerInfo ownerInfo, SessionDescriptor sdp, ILogger logger, out List<StreamSource> streamSourceList, out List<StreamSource> deletedStreams)
        {
            HashSet<StreamSource> hashSource = new HashSet<StreamSource>();
            deletedStreams = new List<StreamSource>();

            Stopwatch watch = new Stopwatch();
            watch.Start();
            StringBuilder traceDebug = new StringBuilder();
            for (int i = 0; i < sdp.Media.Count; i++)
            {
                // By default the media is paired with its own SDP text as the single entry to
                // process.
                IEnumerable<Tuple<MediaDescriptor, string>> mediaLists = new Tuple<MediaDescriptor, string>(sdp.Media[i], sdp.ToString(i)).ObjectToList();

                // Older servers announce without a stream list version in the SDP, so their media must be translated.
                Version remoteRouterVersion = null;
                // Only a server that reports a version older than
                // FeatureVersions.FusionStreamVersion gets its media translated, possibly into
                // several entries. An SDP without a version is processed as is.
                if (CustomAttribute.TryGetServerVersion(sdp, out remoteRouterVersion)
                    && (FeatureVersions.FusionStreamVersion > remoteRouterVersion))
                {
                    mediaLists = MediaDescriptorTranslator.UpdateMediaAndSdp(m_dataAccess, sdp.Media[i], sdp.ToString(i));
                }
                foreach (var media in mediaLists)
                {
                    var attributes = media.Item1;
                    string mediaSdp = media.Item2;
                    string uriString;
                    if (!attributes.Attributes.TryGetValue("X-StreamUrl", out uriString))
                    {
                        logger.TraceWarning("Skipping the announce of this stream because the stream URI is missing in SDP: {0}", mediaLists);
                        continue;
                    }

                    StreamSource source = new StreamSource();
                    var streamUri = FusionStreamUriBuilder.Create(uriString).Build();
                    source.SetSourcePath(streamUri.Path);

                    if (logger.IsDebugEnabled)
                    {
                        traceDebug.AppendFormat(" - {0}{1}", streamUri, Environment.NewLine);
                    }

                    if (attributes.Attributes.ContainsKey("X-Delete"))
                    {
                        deletedStreams.Add(source);
                        continue;
                    }
                    string association;
                    if (attributes.Attributes.TryGetValue("X-AssociationUrl", out association))
                    {
                        source.Sdp = string.Empty;
                        source.StreamOwners = string.Empty;
                        source.MulticastIP = string.Empty;
                        source.MulticastPort = 0;
                        source.Transport = 0;
                        source.Association = association;
                    }
                    else if (attributes.Attributes.ContainsKey("Transport"))
                    {
                        source.Sdp = mediaSdp;
                        source.StreamOwners = ownerInfo.ToString();
                        // byte.Parse throws for non-numeric values and for values outside 0 to
                        // 255, and this method does not catch it.
                        source.Transport = byte.Parse(attributes.Attributes["Transport"]);
                        string isMaster;
                        if (attributes.Attributes.TryGetValue("X-IsMaster", out isMaster))
                        {
                            // X-IsMaster, when present, must parse as a boolean; it sets
                            // PriorizeOwners on the source.
                            source.PriorizeOwners = bool.Parse(isMaster);
                        }
                    }
                    else
                    {
                        string error = "Unsupported stream announced : " + streamUri;
                        logger.TraceWarning(error);
                        continue;
                    }

                    hashSource.Add(source);
                }
            }

            streamSourceList = hashSource.ToList();
            watch.Stop();
            logger.TracePerformance("{0} StreamSources from Sdp for {1} media were found in {2} sec.", streamSourceList.Count, sdp.Media.Count, watch.Elapsed.TotalSeconds);
            logger.TraceDebug(new TraceEntry("Got {0} StreamSource from Sdp for {1} media.", new object[] { streamSourceList.Count, sdp.Media.Count })
            {
                DetailedMessage = traceDebug.ToString()
            });
        }

        /// <summary>
        /// The error code comes from an UnresolvableRouteException, found either directly or as the
        /// inner exception; everything else is Failed. The request is null when the failure
        /// happened before it was built, and in that case no status is recorded.
        /// </summary>
        private void HandleDescribeError(IStreamConsumerInterface streamConsumerInterface, RouteRequestEventArgs requestEventArgs, StreamRouteRequest request, Exception ex)
        {
            string description = $"Describe requested => Exception occured...\r\n";
            Logger.Info?.TraceContext(requestEventArgs.Context.DebugContext, ex, description);

            var errorCode = RouteRequestErrorCode.Failed;
            var unresolvableRouteException = ex as UnresolvableRouteException ?? ex.InnerException as UnresolvableRouteException;
            if (unresolvableRouteException != null)
            {
                errorCode = unresolvableRouteException.RouteErrorCode;
            }

            streamConsumerInterface.SendErrorResponse(errorCode, description + ex, requestEventArgs.Context);

            if (request != null)
            {
                request.Status.Success = false;
                request.Status.ErrorDescription = ex.ToString();
                MediaRouterStatus.AddRouteRequestStatus(request.Status);
            }
        }

        /// <summary>
        /// Always replies Failed with the exception text. The status is recorded only when a
        /// request had been built.
        /// </summary>
        private void HandleGetParameterRequestError(Exception exception, RouteRequestEventArgs e, IStreamConsumerInterface streamConsumerInterface, StreamRouteRequest request)
        {
            string description = $"HandleGetParameterRequestError => Exception occured...\r\n";
            Logger.Info?.TraceContext(e.Context.DebugContext, exception, description);

            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, description + exception, e.Context);

            if (request != null)
            {
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, exception.ToString());
            }
        }

        /// <summary>
        /// Called when the throttler reports TimeoutException. It replies Timeout with the client
        /// address and URI, and records no route status.
        /// </summary>
        private void HandleRequestTimeoutError(IStreamConsumerInterface streamConsumerInterface, RouteRequestEventArgs e)
        {
            string description =
                $"HandleRequestTimeoutError: Cannot process rtsp request in a timely fashion. (IP={e.PublicAddress}, FusionStreamUri={e.FusionStreamUri})";

            Logger.Info?.TraceContext(e.Context.DebugContext, description);

            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Timeout, description, e.Context);
        }

        /// <summary>
        /// Same shape as the get-parameter handler: a Failed reply with the exception text, plus a
        /// status record when a request exists.
        /// </summary>
        private void HandleSetupRequestError(Exception exception, RouteRequestEventArgs e, IStreamConsumerInterface streamConsumerInterface, StreamRouteRequest request)
        {
            string description = $"HandleSetupRequestError => Exception occured...\r\n";
            Logger.Info?.TraceContext(e.Context.DebugContext, exception, description);

            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, description + exception, e.Context);

            if (request != null)
            {
                MediaRouterStatus.AddRouteRequestStatusError(request.Status, exception.ToString());
            }
        }

        /// <summary>
        /// Reached when BeginExecute rejects the call flow. Only a Failed reply and a trace are
        /// produced.
        /// </summary>
        private void HandleTooManyRequestError(IStreamConsumerInterface streamConsumerInterface, RouteRequestEventArgs requestEventArgs)
        {
            Logger.Info?.TraceContext(requestEventArgs.Context.DebugContext, "Too many requests received at once");

            streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.Failed, "Too many requests received at once", requestEventArgs.Context);
        }

        /// <summary>
        /// An owner is local when its id is non-empty and present in this system's data layer.
        /// FillStreamRouteRequest uses this to decide whether to strip locators or the owner from a
        /// federated URI.
        /// </summary>
        private bool IsLocalStreamOwner(Guid streamOwner)
        {
            return streamOwner != Guid.Empty && m_dataAccess.StreamOwner.Get(streamOwner) != null;
        }

        /// <summary>
        /// The handler is subscribed before the first read, so a change that arrives right after
        /// construction is not missed.
        /// </summary>
        private void LoadApplicationConfiguration()
        {
            // Hook changed event
            GlobalConfigurationManager.Instance.GetConfiguration(ConfigurationName).Changed += OnApplicationConfigurationChanged;

            // Read values and assign for a first time
            OnApplicationConfigurationChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Answers listing requests with an SDP that has one media entry per source, whose control
        /// attribute is the source path. The selection matches ShowStreamSource's first two cases.
        /// When both collection id and media type are valid, the list stays empty and the SDP
        /// carries no media.
        /// </summary>
        private void SendStreamSourceList(IStreamConsumerInterface streamConsumerInterface, Uri uri, IMediaRouterRequestContext context)
        {
            IList<StreamSource> sourceList = new List<StreamSource>();
            var path = UriPathBuilder.Create(uri).Build();
            if (!path.IsCollectionIdValid)
            {
                sourceList = m_dataAccess.StreamSource.Get(path.StreamingMode);
            }
            else
            {
                if (!path.IsMediaTypeValid)
                {
                    sourceList = m_dataAccess.StreamSource.Get(path.StreamingMode, path.CollectionId);
                }
            }
            // The SDP origin uses a local IPv4 address, with loopback as the fallback.
            SessionDescriptor sdp = SessionDescriptor.Build("stream source list", NetworkHelper.GetLocalIPAddress(AddressFamily.InterNetwork, IPAddress.Loopback));
            foreach (var stream in sourceList)
            {
                MediaDescriptor descriptor = new MediaDescriptor
                {
                    Attributes =
                    {
                        {"control", stream.GetSourcePath()},
                    }
                };
                sdp.Media.Add(descriptor);
            }
            streamConsumerInterface.SendDescriptionResponse(sdp.ToString(), context);
        }

        // Resolves the route and the redirecting servers, then returns the redirection information
        private IEnumerator<IContinuation> SetupAsync(RouteRequestEventArgs routeRequestEventArgs, StreamRouteRequest request)
        {
            // Resolve the stream route for the given request
            var setupContinuation = Callflow.CreateContinuation(m_routeResolver.GetStreamRouteAsync(request, routeRequestEventArgs));
            yield return setupContinuation;

            setupContinuation.EndContinuation();
            var streamRoute = (IStreamRoute) setupContinuation.Result;
            // The resolved route and its cache origin are stored on the status so that
            // ShowLastRouteRequests can show them.
            request.Status.Route = streamRoute;
            request.Status.FromCache = streamRoute.IsFromCache;

            #region trace

            if (Logger.IsInformationEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(streamRoute.ToString());
                Logger.TraceContextInformation(routeRequestEventArgs.Context.DebugContext, sb, "Resolved route in {0}", streamRoute.SupportedTransport);
            }

            #endregion

            // Resolve the LantedorServer who will be used to stream the media on the authorized route
            var resolveAgentContinuation = Callflow.CreateContinuation(m_agentManager.SetupRouteAsync(request, streamRoute));
            yield return resolveAgentContinuation;

            resolveAgentContinuation.EndContinuation();
            // The selected servers are keyed by id and passed unchanged to GetRedirectInfo.
            var selectedLantedorServers = (Dictionary<Guid, LantedorServer>)resolveAgentContinuation.Result;
            if (selectedLantedorServers == null)
            {
                // When no server can be selected, the route for this request is removed from the
                // resolver and a null result is yielded, which the caller's retry loop counts as a
                // failed attempt.
                m_routeResolver.RemoveStreamRoute(request);
                yield return new CallFlowReturn(null);
            }

            // Resolve redirection information for this redirection path.
            var redirectionInfoContinuation = Callflow.CreateContinuation(m_agentManager.GetRedirectInfo(request, streamRoute.TargetEndPoint.Inputs[0], routeRequestEventArgs.Transport, selectedLantedorServers, Guid.Empty));
            yield return redirectionInfoContinuation;

            // set target command protocol version
            redirectionInfoContinuation.EndContinuation();
            var redirectionInfo = (RedirectionInfo)redirectionInfoContinuation.Result;
            // The target protocol version is taken from the root node of the target endpoint's
            // first input, the same input used to get the redirect info.
            redirectionInfo.TargetVersion = streamRoute.TargetEndPoint.Inputs[0].Root.Node.Version;

            // The agent manager narrows the offered transports to the single best one before the
            // response is built.
            redirectionInfo.NetworkTransports = m_agentManager.GetBestTransport(redirectionInfo.NetworkTransports);
            var fusionStreamUri = FusionStreamUriBuilder.Create(redirectionInfo.FusionStreamUri).Build();
            request.Status.SetConsumerInput(fusionStreamUri, redirectionInfo.NetworkTransports, redirectionInfo.MulticastEndPoint, redirectionInfo.Certificate, redirectionInfo.SecurityToken);
            yield return new CallFlowReturn(redirectionInfo);
        }

        /// <summary>
        /// Failures reported when the call flow ends come back through EndExecute. A
        /// TimeoutException goes to onTimeout and any other exception goes to onError. An exception
        /// thrown by BeginExecute itself, such as TooManyRequestException, propagates to the
        /// calling handler.
        /// </summary>
        private void ThrottleRequest(IEnumerator<IContinuation> callflow, bool isFederatedStream, Action<Exception> onError,
            Action onTimeout)
        {
            m_requestThrottler.BeginExecute(callflow, isFederatedStream, ar =>
            {
                try
                {
                    m_requestThrottler.EndExecute(ar);
                }
                catch (Exception e)
                {
                    if (e is TimeoutException)
                    {
                        onTimeout();
                    }
                    else
                    {
                        onError(e);
                    }
                }
            }, null);
        }

        /// <summary>
        /// With secure communication off, every announce passes. Otherwise a token is required, it
        /// must validate, and it must carry the announce audience. Any exception during validation
        /// counts as a rejection.
        /// </summary>
        private bool ValidateAnnounceSecurityToken(StreamAnnouncementEventArgs args)
        {
            if (!m_secureCommunication)
            {
                return true;
            }

            if (string.IsNullOrEmpty(args.SecurityToken))
            {
                return false;
            }

            try
            {
                SecurityTokenValidationResult result = m_tokenValidator.ResolveIdentity(args.SecurityToken);

                if (!result.Success)
                {
                    var rtspContext = args.Context as RtspRequestContext;
                    var rtspRequest = rtspContext?.Request;
                    Logger.TraceWarning("Error validating announce security token : Error='{0}', Context='{1}', IP='{2}', FusionStreamUri='{3}'",
                        result.Error,
                        args.Context,
                        rtspContext?.EndPoint?.ToString() ?? "",
                        rtspRequest?.Url.ToString() ?? "");
                    return false;
                }

                if (!result.UserToken.HasAudience(MediaAnnounceAudience))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error validating security token");
                return false;
            }
        }

        /// <summary>
        /// Setup tokens must prove possession of the client certificate. A PTZ aggregate token only
        /// needs PTZ mode. Any other token must authorize the URI's collection id. A fusion stream
        /// token then also needs Export or Playback mode, and remaining tokens must grant the
        /// per-mode and per-media privileges. On success, the authorized entity, claims and token
        /// expiry are written into the request.
        /// </summary>
        private bool ValidateSetupSecurityToken(StreamRouteRequest args)
        {
            if (!m_secureCommunication)
            {
                return true;
            }

            if (string.IsNullOrEmpty(args.SecurityToken))
            {
                return false;
            }

            try
            {
                SecurityTokenValidationResult result = m_tokenValidator.ResolveIdentity(args.SecurityToken, requiredProof => !string.IsNullOrEmpty(args.ClientCertificate) ?
                    SecurityTokenValidator.IsMatch(new X509Certificate2(Convert.FromBase64String(args.ClientCertificate)), requiredProof) : false);

                if (!result.Success)
                {
                    Logger.TraceContextWarning(args.DebugContext, "Error validating security token : Error='{0}', Context='{1}', IP='{2}', FusionStreamUri='{3}'", result.Error,
                        args.DebugContext,
                        args.ConsumerPublicAddress,
                        args.FusionStreamUri);
                    return false;
                }

                var claims = result.UserIdentity;
                // Starts as the collection id. The PTZ branch keeps this value, while
                // IsEntityAuthorized overwrites it through its out argument.
                Guid originalAuthorizedEntity = args.FusionStreamUri.Path.CollectionId;

                // Validity of PTZ aggregation stream token
                if (result.UserToken.HasAudience(PtzAggregateStreamAudience))
                {
                    if (args.FusionStreamUri.Path.StreamingMode != StreamingMode.Ptz)
                    {
                        Logger.TraceContextWarning(args.DebugContext,
                            "Error validating security token : Invalid streaming mode for ptz stream");
                        return false;
                    }

                    // token is already validated with federation handler. We can skip all other checks
                }
                else if (!EntityAccessTokenRequest.IsEntityAuthorized(result.UserIdentity, args.FusionStreamUri.Path.CollectionId, out originalAuthorizedEntity))
                {
                    Logger.TraceContextWarning(args.DebugContext, "Error validating security token : Invalid entity claim");
                    return false;
                }
                else if (result.UserToken.HasAudience(FusionStreamAudience))
                {
                    if (args.FusionStreamUri.Path.StreamingMode != StreamingMode.Export && args.FusionStreamUri.Path.StreamingMode != StreamingMode.Playback)
                    {
                        Logger.TraceContextWarning(args.DebugContext, "Error validating security token : Invalid streaming mode for fusion stream");
                        return false;
                    }

                    // token is already validated with federation handler. We can skip all other checks
                }
                else
                {
                    // Convert the PEP to a claim set
                    claims = MediaAccessTokenDescriptor.CreateEffectiveClaims(result.UserIdentity);

                    // Validate the required claims
                    var requiredPrivilegedClaims = new List<PrivilegedClaimDefinition>();
                    // Modes other than Live, Playback and Ptz add no mode privilege. For example,
                    // a playback URI whose media type is Export requires only the Export
                    // privilege.
                    switch (args.FusionStreamUri.Path.StreamingMode)
                    {
                        case StreamingMode.Live:
                            requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Live);
                            break;
                        case StreamingMode.Playback:
                            if (args.FusionStreamUri.Path.MediaType == StreamingType.Export)
                            {
                                requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Export);
                            }
                            else
                            {
                                requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Playback);
                            }
                            break;
                        case StreamingMode.Ptz:
                            requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Ptz);
                            break;
                    }

                    // Audio and overlay privileges are required only on URIs at or above
                    // FusionStreamVersion. For example, a live audio stream on such a URI needs
                    // both the Live and Audio privileges.
                    if (args.FusionStreamUri.Path.Version >= FeatureVersions.FusionStreamVersion)
                    {
                        if (StreamingType.IsAudio(args.FusionStreamUri.Path.MediaType))
                        {
                            requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Audio);
                        }
                        else if (StreamingType.IsOverlayStream(args.FusionStreamUri.Path.MediaType))
                        {
                            requiredPrivilegedClaims.Add(MediaAccessTokenDescriptor.Overlay);
                        }
                    }

                    // Every required privilege must be granted. A single missing one rejects the
                    // token.
                    if (requiredPrivilegedClaims.Any(x => !x.IsGranted(claims)))
                    {
                        Logger.TraceContextWarning(args.DebugContext, "Error validating security token : Invalid claim");
                        return false;
                    }
                }

                args.OriginalAuthorizedEntity = originalAuthorizedEntity;
                args.RequestorIdentity = claims;
                args.SecurityTokenValidity = result.UserToken.ValidTo;

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error validating security token");
                return false;
            }
        }

        /// <summary>
        /// Used where only a request context exists (announces and the multicast callback). It
        /// sends ServiceUnavailable and returns false while the service is marked unavailable.
        /// </summary>
        private bool ValidateServiceAvailable(IStreamConsumerInterface streamConsumerInterface, IMediaRouterRequestContext context)
        {
            if (!m_serviceAvailable)
            {
                string description = $"ValidateServiceAvailable => Announce received while service is unavailable. ";
                Logger.TraceContextWarning(context.DebugContext, description);
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.ServiceUnavailable, description, context);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Request overload: same check, but the trace and the response also name the client's
        /// public address and the requested URI.
        /// </summary>
        private bool ValidateServiceAvailable(IStreamConsumerInterface streamConsumerInterface, RouteRequestEventArgs requestEventArgs)
        {
            if (!m_serviceAvailable)
            {
                string description = $"ValidateServiceAvailable => Request received while service is unavailable. IP='{requestEventArgs.PublicAddress}', FusionStreamUri='{requestEventArgs.FusionStreamUri}'";
                Logger.TraceContextWarning(requestEventArgs.Context.DebugContext, description);
                streamConsumerInterface.SendErrorResponse(RouteRequestErrorCode.ServiceUnavailable, description, requestEventArgs.Context);
                return false;
            }
            return true;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Carries the consumer interface and request context from OnAnnouncedReceived to
        /// OnGetMulticastAssignation through IAsyncResult.AsyncState.
        /// </summary>
        private class MulticastAssignationAsyncState
        {
            public IMediaRouterRequestContext Context { get; set; }
            public IStreamConsumerInterface StreamConsumerInterface { get; set; }
        }

        #endregion
    }
}
