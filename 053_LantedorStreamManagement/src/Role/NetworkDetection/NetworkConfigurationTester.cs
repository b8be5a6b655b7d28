/*
 * Works out which network links between known servers actually carry traffic and groups the links
 * that worked by route and by subnet. Detect builds TCP, unicast UDP and multicast link
 * descriptions from the servers, subnets and routes, both between subnets along each route and
 * within each subnet. It hands them to StartDetection, which creates listener and sender services
 * on each server's controller, collects the links whose listeners report success until every link
 * has answered or the timeout passes, then stops the services and removes their domain. The
 * successful links are then mapped back to the route or subnet they were built for, through each
 * link's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.NetworkDetection.Services;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    /// <summary>
    /// Holds a logger and a service portal, and has no other per-instance state; all detection work
    /// is done in static methods that take both as arguments.
    /// </summary>
    internal sealed class NetworkConfigurationTester : IDisposable
    {
        private readonly IInstanceLogger m_logger;
        private readonly ServicePortal m_servicePortal;

        /// <summary>
        /// The service domain that every listener and sender is created in; StartDetection destroys
        /// this domain on every controller when it finishes.
        /// </summary>
        private static readonly string NetworkDetectionServiceDomain = "NetworkDetection";

        /// <summary>
        /// Shared by every listener and sender start call: the link detection interval read as
        /// milliseconds, a fixed 50, and the link detection timeout read as seconds, all from the
        /// application configuration when the type is first used.
        /// </summary>
        private static readonly TestParameters TestParameters = new TestParameters(
            TimeSpan.FromMilliseconds(ApplicationConfiguration.Instance.NetworkLinkDetectionInterval),
            50,
            TimeSpan.FromSeconds(ApplicationConfiguration.Instance.NetworkLinkDetectionTimeout));

        public NetworkConfigurationTester(ServicePortal servicePortal)
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_servicePortal = servicePortal;
        }

        /// <summary>
        /// Disposes only the logger; the service portal is passed in by the caller and is not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            m_logger.Dispose();
        }

        /// <summary>
        /// Passes the instance logger and portal to the static Detect overload, which takes its
        /// arguments in a different order.
        /// </summary>
        public DetectionResult Detect(IEnumerable<LantedorServer> servers, IList<Subnet> subnets, IEnumerable<NetworkRoute> routes, IPEndPoint multicastEndPoint, TimeSpan timeSpan)
        {
            return Detect(servers, subnets, routes, timeSpan, m_logger, m_servicePortal, multicastEndPoint);
        }

        /// <summary>
        /// Runs detection on links the caller has already built, without the route and subnet
        /// grouping that Detect adds.
        /// </summary>
        public IEnumerable<LinkConfiguration> StartDetection(List<LinkConfiguration> links, IEnumerable<ControllerInfo> serviceControllers, TimeSpan timeout)
        {
            return StartDetection(links, serviceControllers, timeout, m_logger, m_servicePortal);
        }

        private static DetectionResult Detect(
            IEnumerable<LantedorServer> servers,
            IEnumerable<Subnet> subnets,
            IEnumerable<NetworkRoute> routes,
            TimeSpan timeSpan,
            IInstanceLogger logger,
            ServicePortal servicePortal,
            IPEndPoint multicastEndPoint)
        {
            // One resolver is used for the whole run, so validity checks and address lookups all
            // go through the same instance.
            var ipResolver = new IpResolver();

            // Servers the resolver rejects are dropped here and take no part in any later step; a
            // duplicate server Id makes ToDictionary throw.
            Dictionary<Guid, LantedorServer> lantedorServers = servers.Where(ipResolver.IsValid).ToDictionary(lantedorServer => lantedorServer.Id);

            // Keys on the subnet Guid alone, so servers whose subnet is missing from the subnets
            // list can still be route endpoints, although they get no intra-subnet links.
            ILookup<Guid, LantedorServer> lantedorServerLookupBySubnet = lantedorServers.ToLookup(serverEntry => serverEntry.Value.Subnet, serverEntry => serverEntry.Value);

            // A duplicate subnet Id makes ToDictionary throw.
            IDictionary<Guid, Subnet> subnetsDictionnary = subnets.ToDictionary(subnet => subnet.Id);

            // Groups servers by their Subnet object for the intra-subnet links; servers whose
            // subnet Guid has no entry in the dictionary are left out, because indexing it would
            // throw.
            ILookup<Subnet, LantedorServer> lantedorServerGroups = lantedorServers.Values
                                                                               .Where(server => subnetsDictionnary.ContainsKey(server.Subnet))
                                                                               .ToLookup(server => subnetsDictionnary[server.Subnet]);

            // Every valid server acts as a possible host for listener and sender services, reached
            // through the address the resolver returns for it.
            var serviceControllers = lantedorServers.Values.Select(lantedorServer => new ControllerInfo(lantedorServer.Id, ipResolver.GetIpAddress(lantedorServer))).ToList();

            // The final argument limits each destination server to its first UDP port, so one UDP
            // endpoint is tested per server.
            List<NetworkRouteConfig> networkRouteConfigs = GetNetworkRouteConfigs(ipResolver.GetIpAddress, routes, lantedorServerLookupBySubnet, 1).ToList();

            // Each list is materialised here so that the same link objects, with the same Guids,
            // are sent for testing and later used to map results back.
            IEnumerable<InterNetworkLinkConfig> tcpNeworkLinks = GetTcpNeworkLinkConfigs(networkRouteConfigs).ToList();
            List<InterNetworkLinkConfig> udpNeworkLinks = GetUdpNeworkLinkConfigs(networkRouteConfigs).ToList();
            IEnumerable<InterNetworkLinkConfig> multiCastNeworkLinks = GetMulticatsNeworkLinkConfigs(multicastEndPoint, networkRouteConfigs).ToList();

            IEnumerable<IntraNetworkLinkInfo> tcpLinkIntra = GetTcpLinksIntraNetwork(ipResolver, lantedorServerGroups).ToList();
            List<IntraNetworkLinkInfo> udpLinkIntra = GetUdpLinksIntraNetwork(ipResolver, lantedorServerGroups, 1).ToList();
            IEnumerable<IntraNetworkLinkInfo> multiCastLinkIntra = GetMulticastLinkIntraNetwork(ipResolver, lantedorServerGroups, multicastEndPoint).ToList();

            // UDP and multicast links within subnets are kept together so their results share the
            // subnet mapping built further down.
            List<IntraNetworkLinkInfo> intraNetworkLinks = udpLinkIntra.Concat(multiCastLinkIntra).ToList();
            List<InterNetworkLinkConfig> interNetworkLinks = udpNeworkLinks.Concat(multiCastNeworkLinks).ToList();

            // The order is inter-subnet UDP and multicast links, then intra-subnet UDP and
            // multicast, then intra-subnet TCP, then inter-subnet TCP; the list's Count is also
            // the number of result events that StartDetection waits for.
            var linksToTest = interNetworkLinks.Select(link => link.LinkConfiguration)
                                               .Concat(intraNetworkLinks.Select(link => link.LinkConfiguration))
                                               .Concat(tcpLinkIntra.Select(config => config.LinkConfiguration))
                                               .Concat(tcpNeworkLinks.Select(config => config.LinkConfiguration)).ToList();

            LogLinks(logger, linksToTest);

            // Only links whose listener reported success come back here; links that failed or
            // never answered are missing from the result.
            IEnumerable<LinkConfiguration> results = StartDetection(
                linksToTest,
                serviceControllers,
                timeSpan,
                logger,
                servicePortal);

            // Maps each inter-subnet link Guid, TCP included, to the route config it was built
            // from, so a successful link can be traced back to its route.
            Dictionary<Guid, NetworkRouteConfig> linksToRouteDictionnary = interNetworkLinks.Concat(tcpNeworkLinks).ToDictionary(link => link.LinkConfiguration.Guid, link => link.NetworkRoute);

            // Results with no entry in the route map are intra-subnet links and are skipped here;
            // they are grouped by subnet below.
            ILookup<NetworkRoute, LinkConfiguration> resultLookup = results.Where(result => linksToRouteDictionnary.ContainsKey(result.Guid))
                                                                            .ToLookup(
                                                                                result => linksToRouteDictionnary[result.Guid].Route,
                                                                                result => result);

            // The subnet counterpart of the route map, covering intra-subnet UDP, multicast and
            // TCP links.
            Dictionary<Guid, Subnet> linksToSubnet = intraNetworkLinks.Concat(tcpLinkIntra).ToDictionary(link => link.LinkConfiguration.Guid, link => link.Subnet);

            ILookup<Subnet, LinkConfiguration> resultLookupIntra = results.Where(result => linksToSubnet.ContainsKey(result.Guid))
                                                                          .ToLookup(
                                                                              result => linksToSubnet[result.Guid],
                                                                              result => result);

            LogResults(logger, resultLookup, resultLookupIntra);

            return new DetectionResult(resultLookup, resultLookupIntra);
        }

        /// <summary>
        /// Pairs every two servers in the same subnet, skipping pairs with equal addresses, and
        /// gives each pair a multicast link to the given multicast endpoint; both endpoints use
        /// port 0, and a subnet with three servers gives six links.
        /// </summary>
        private static IEnumerable<IntraNetworkLinkInfo> GetMulticastLinkIntraNetwork(IpResolver ipResolver, ILookup<Subnet, LantedorServer> lantedorServerGroups, IPEndPoint multicastEndPoint)
        {
            return from serverGroup in lantedorServerGroups
                   from endPointFrom in serverGroup.Select(server => new IPEndPoint(ipResolver.GetIpAddress(server), 0))
                   from endPointTo in serverGroup.Select(server => new IPEndPoint(ipResolver.GetIpAddress(server), 0))
                   where !endPointFrom.Address.Equals(endPointTo.Address)
                   select new IntraNetworkLinkInfo(serverGroup.Key, new MulticastLinkConfiguration(new NetworkLink(endPointFrom, endPointTo), multicastEndPoint));
        }

        /// <summary>
        /// Destination addresses come from the route's UDP endpoints, but the port is replaced by
        /// the multicast port, and Distinct means a server listed with several UDP ports yields one
        /// destination; for example two source servers and one destination server give two links
        /// per route.
        /// </summary>
        private static IEnumerable<InterNetworkLinkConfig> GetMulticatsNeworkLinkConfigs(IPEndPoint multicastEndPoint, IEnumerable<NetworkRouteConfig> networkRouteConfigs)
        {
            return from routeConfig in networkRouteConfigs
                   from endPointFrom in routeConfig.EndPointFroms.ToList().Distinct()
                   from addressTo in routeConfig.UdpEndpointTos.Select(endPoint => endPoint.Address).ToList().Distinct()
                   select new InterNetworkLinkConfig(routeConfig,
                       new MulticastLinkConfiguration(new NetworkLink(endPointFrom, new IPEndPoint(addressTo, multicastEndPoint.Port)), multicastEndPoint));
        }

        /// <summary>
        /// Builds, for each route, the source endpoints on port 0 for every server in the source
        /// subnet, the RTSP endpoint of every server in the destination subnet, and up to
        /// maxNumberOfPort UDP endpoints per destination server; a subnet Guid with no servers
        /// yields empty lists, not an error.
        /// </summary>
        private static IEnumerable<NetworkRouteConfig> GetNetworkRouteConfigs(Func<LantedorServer,IPAddress> getServerIp, IEnumerable<NetworkRoute> routes, ILookup<Guid, LantedorServer> lantedorServerLookupBySubnet, int maxNumberOfPort)
        {
            // The chain of anonymous types carries the route and the lists built so far from one
            // let clause to the next.
            return from route in routes
                   let sourceRouteEndPoints = lantedorServerLookupBySubnet[route.SubnetFrom].Select(server => new IPEndPoint(getServerIp(server), 0)).ToList()
                   select new
                    {
                        route,
                        endPointFroms = sourceRouteEndPoints
                    }
                   into e
                   let tcpEndPointTos = lantedorServerLookupBySubnet[e.route.SubnetTo].Select(server => new IPEndPoint(getServerIp(server), server.RtspPort)).ToList()
                   select new
                   {
                       // The UDP endpoint count per server is UdpPortMax - UdpPortMin + 1: with
                       // min 5000, max 5009 and a limit of 1 this gives 5000 only; with max 4999
                       // it gives none, and with max 4998 the count is -1 and Enumerable.Range
                       // throws.
                       e.route,
                       e.endPointFroms,
                       tcpEndPointTos
                   } into e
                   let udpEndpointTos = lantedorServerLookupBySubnet[e.route.SubnetTo]
                       .SelectMany(
                           server =>
                           Enumerable.Range(server.UdpPortMin, server.UdpPortMax - server.UdpPortMin + 1).Take(maxNumberOfPort).Select(port => new IPEndPoint(getServerIp(server), port))).ToList()
                   select new NetworkRouteConfig(e.route, e.endPointFroms, e.tcpEndPointTos, udpEndpointTos);
        }

        /// <summary>
        /// Pairs each server in a subnet, on port 0, with each server's RTSP endpoint in the same
        /// subnet, keeping the pairs that pass the address comparison in the where clause, and
        /// marks every link as TCP.
        /// </summary>
        private static IEnumerable<IntraNetworkLinkInfo> GetTcpLinksIntraNetwork(IpResolver ipResolver, ILookup<Subnet, LantedorServer> lantedorServerGroups)
        {
            return from serverGroup in lantedorServerGroups
                   from endPointFrom in serverGroup.Select(server => new IPEndPoint(ipResolver.GetIpAddress(server), 0))
                   from endPointTo in serverGroup.Select(server => new IPEndPoint(ipResolver.GetIpAddress(server), server.RtspPort))
                   where endPointFrom.Address != endPointTo.Address
                   select new IntraNetworkLinkInfo(serverGroup.Key, new LinkConfiguration(endPointFrom, endPointTo, ConnectionType.Tcp));
        }

        /// <summary>
        /// Builds the full cross product for each route: every source endpoint paired with every
        /// TCP destination endpoint.
        /// </summary>
        private static IEnumerable<InterNetworkLinkConfig> GetTcpNeworkLinkConfigs(List<NetworkRouteConfig> networkRouteConfigs)
        {
            return from routeConfig in networkRouteConfigs
                   from endPointFrom in routeConfig.EndPointFroms
                   from endPointTo in routeConfig.TcpEndPointTos
                   select new InterNetworkLinkConfig(routeConfig,
                       new LinkConfiguration(endPointFrom, endPointTo, ConnectionType.Tcp));
        }

        /// <summary>
        /// For each source server in a subnet and each server in the same subnet, it builds unicast
        /// links to at most numberOfUdpPortToCheck ports, counted from that server's UdpPortMin,
        /// keeping the pairs that pass the address comparison.
        /// </summary>
        private static IEnumerable<IntraNetworkLinkInfo> GetUdpLinksIntraNetwork(IpResolver ipResolver, ILookup<Subnet, LantedorServer> lantedorServerGroups, int numberOfUdpPortToCheck)
        {
            return from serverGroup in lantedorServerGroups
                   from endPointFrom in serverGroup.Select(server => new IPEndPoint(ipResolver.GetIpAddress(server), 0))
                   from server in serverGroup
                   from port in Enumerable.Range(server.UdpPortMin, server.UdpPortMax - server.UdpPortMin + 1).Take(numberOfUdpPortToCheck)
                   let endPointTo = new IPEndPoint(ipResolver.GetIpAddress(server), port)
                   where endPointFrom.Address != endPointTo.Address
                   select new IntraNetworkLinkInfo(serverGroup.Key, new LinkConfiguration(endPointFrom, endPointTo, ConnectionType.Unicast));
        }

        /// <summary>
        /// Builds the full cross product for each route: every source endpoint paired with every
        /// UDP destination endpoint, with no Distinct applied.
        /// </summary>
        private static IEnumerable<InterNetworkLinkConfig> GetUdpNeworkLinkConfigs(List<NetworkRouteConfig> networkRouteConfigs)
        {
            return from routeConfig in networkRouteConfigs
                   from endPointFrom in routeConfig.EndPointFroms
                   from endPointTo in routeConfig.UdpEndpointTos
                   select new InterNetworkLinkConfig(routeConfig,
                       new LinkConfiguration(endPointFrom, endPointTo, ConnectionType.Unicast));
        }

        /// <summary>
        /// Groups links by destination address and, for each address, creates a TCP and a UDP
        /// listener on the first controller at that address that is available and accepts the
        /// requests without throwing; an address with no controller gets no listener, because the
        /// lookup returns an empty sequence.
        /// </summary>
        private static IEnumerable<ITestListener> InitializeListeners(
            IEnumerable<LinkConfiguration> linkConfigurations,
            ILookup<IPAddress, ControllerInfo> serviceControllerAddressLookUp,
            ServicePortal portal,
            IInstanceLogger logger)
        {
            logger.TraceDebug("Begin initializing listeners");
            // Listener services use on-demand loading in the network detection domain, while
            // senders use auto-load.
            var serviceDomainInfo = new ServiceDomainCreationInfo(NetworkDetectionServiceDomain, LoadingStrategyType.OnDemand);
            List<ITestListener> listeners = new List<ITestListener>();
            foreach (IGrouping<IPAddress, LinkConfiguration> source in from configuration in linkConfigurations
                                                                       group configuration by configuration.Link.Destination.Address)
            {
                IPAddress key = source.Key;
                foreach (ControllerInfo controllerInfo in serviceControllerAddressLookUp[key])
                {
                    // Each controller at the address is tried in turn, and an unavailable host is
                    // skipped.
                    ServiceHostProxy host = portal.CreateServiceHostProxy(controllerInfo.GspotAddress);
                    if (host.IsHostAvailable)
                    {
                        // Fresh Ids every time, so each service is new on its host and can be
                        // found again by Id in StartDetection's dictionaries.
                        string tcpServiceId = Guid.NewGuid().ToString();
                        string udpServiceId = Guid.NewGuid().ToString();
                        // udpConfigurations holds the TCP links and tcpConfigurations the unicast
                        // and multicast links; below, the TCP links go to the TCP listener and the
                        // others to the UDP listener.
                        List<LinkConfiguration> udpConfigurations = source.Where(link => link.SupportedConnection == ConnectionType.Tcp).ToList();
                        List<LinkConfiguration> tcpConfigurations = source.Where(link => link.SupportedConnection == ConnectionType.Unicast || link.SupportedConnection == ConnectionType.Multicast).ToList();
                        try
                        {
                            // A listener is created only when there are links of its kind for this
                            // address.
                            if (udpConfigurations.Any())
                            {
                                logger.TraceDebug("Creating tcp listener service on {0}", controllerInfo.GspotAddress);
                                ITcpListenerService clientProxy;
                                if (host.CreateServiceIfNotExist<TcpListenerService, ITcpListenerService>(serviceDomainInfo, tcpServiceId, out clientProxy))
                                {
                                    clientProxy.Initialize(udpConfigurations);
                                    listeners.Add(clientProxy);
                                    logger.TraceDebug("Tcp listener successfully created");
                                }
                                else
                                {
                                    logger.TraceWarning("Error while creating service , the following links will not be tested {0}",
                                        string.Join("\n", udpConfigurations));
                                }
                            }

                            if (tcpConfigurations.Any())
                            {
                                logger.TraceDebug("Creating udp listener service on {0}", controllerInfo.GspotAddress);
                                IUdpListenerService service;
                                if (host.CreateServiceIfNotExist<UdpListenerService, IUdpListenerService>(serviceDomainInfo, udpServiceId, out service))
                                {
                                    service.Initialize(tcpConfigurations);
                                    listeners.Add(service);
                                    logger.TraceDebug("Udp listener successfully created");
                                    
                                }
                                else
                                {
                                    logger.TraceWarning("Error while creating service , the following links will not be tested {0}",
                                        string.Join("\n", tcpConfigurations));
                                }
                            }
                            // Stops at the first controller that got through both creation steps
                            // without throwing, even when a service could not be created; an
                            // exception skips this break, so the next controller at the same
                            // address is tried.
                            break;
                            
                            
                        }
                        catch (Exception e)
                        {
                            // A listener created before the exception is already in the list and
                            // stays there.
                            logger.TraceWarning(e);
                        }
                    }
                    
                }
            }

            logger.TraceDebug("End initializing listeners");
            return listeners;
        }


        /// <summary>
        /// Works like InitializeListeners, grouping by source address instead, so senders run on
        /// the controller of the server the traffic starts from.
        /// </summary>
        private static IEnumerable<ITestSender> InitializeSenders(
            IEnumerable<LinkConfiguration> linkConfigurations,
            ILookup<IPAddress, ControllerInfo> serviceControllerAddressLookUp,
            ServicePortal portal,
            IInstanceLogger logger)
        {
            logger.TraceDebug("Begin initilizing senders.");
            var serviceDomainInfo = new ServiceDomainCreationInfo(NetworkDetectionServiceDomain, LoadingStrategyType.AutoLoad);
            IList<ITestSender> senderList = new List<ITestSender>();
            foreach (IGrouping<IPAddress, LinkConfiguration> linkByAddress in from configuration in linkConfigurations
                                                                               group configuration by configuration.Link.Source.Address)
            {
                IPAddress key = linkByAddress.Key;
                foreach (ControllerInfo controllerInfo in serviceControllerAddressLookUp[key])
                {
                    ServiceHostProxy host = portal.CreateServiceHostProxy(controllerInfo.GspotAddress);
                    if (host.IsHostAvailable)
                    {
                        // Unlike the listeners, both a TCP and a UDP sender are created for each
                        // address, even when one of these lists is empty.
                        List<LinkConfiguration> udpLinkConfigurations = linkByAddress.Where(link => link.SupportedConnection == ConnectionType.Unicast || link.SupportedConnection == ConnectionType.Multicast)
                                                                                     .ToList();
                        List<LinkConfiguration> tcpLinkConfigurations = linkByAddress.Where(link => link.SupportedConnection == ConnectionType.Tcp)
                                                                                     .ToList();
                        string tcpServiceId = Guid.NewGuid().ToString();
                        string udpServiceId = Guid.NewGuid().ToString();

                        try
                        {
                            logger.TraceDebug("creating Tcp sender service on {0}", controllerInfo.GspotAddress);
                            ITcpSenderService clientProxy;
                            if (host.CreateServiceIfNotExist<TcpSenderService, ITcpSenderService>(serviceDomainInfo, tcpServiceId, out clientProxy))
                            {
                                clientProxy.Initialize(tcpLinkConfigurations);
                                senderList.Add(clientProxy);
                                logger.TraceDebug("tcp sender successfully created");
                            }
                            else
                            {
                                logger.TraceDebug("Error while creating service , the following links will not be tested : {0}",
                                    string.Join("\n", tcpLinkConfigurations));
                            }

                            logger.TraceDebug("creating udp sender service on {0}", controllerInfo.GspotAddress);
                            IUdpSenderService service;
                            if (host.CreateServiceIfNotExist<UdpSenderService, IUdpSenderService>(serviceDomainInfo, udpServiceId, out service))
                            {
                                service.Initialize(udpLinkConfigurations);
                                senderList.Add(service);

                                logger.TraceDebug("udp sender successfully created");

                            }
                            else
                            {
                                logger.TraceDebug("Error while creating service , the following links will not be tested : {0}",
                                    string.Join("\n", udpLinkConfigurations));
                            }

                            // As with the listeners, the first controller that completes without
                            // throwing ends the search for this address.
                            break;
                        }
                        catch (Exception e)
                        {
                            logger.TraceDebug(e);
                        }
                    }
                }
            }

            logger.TraceDebug("End initializing senders.");
            return senderList;
        }

        /// <summary>
        /// Builds the text only when information tracing is on, so large link lists cost nothing
        /// otherwise.
        /// </summary>
        private static void LogLinks(IInstanceLogger logger, List<LinkConfiguration> linkConfigurations)
        {
            if (logger.IsInformationEnabled)
            {
                StringBuilder sb = new StringBuilder();
                foreach (LinkConfiguration linkConfiguration in linkConfigurations)
                {
                    sb.AppendLine(linkConfiguration.ToString());
                }

                logger.TraceInformation(new TraceEntry($"Starting detection with these links").SetDetailedMessage(sb.ToString()));
            }
        }

        /// <summary>
        /// Writes each route Id and then each subnet Id, each followed by the successful links
        /// grouped under it as source, destination and connection type, all in one detailed trace
        /// entry.
        /// </summary>
        private static void LogResults(IInstanceLogger logger, ILookup<NetworkRoute, LinkConfiguration> resultLookup, ILookup<Subnet, LinkConfiguration> resultLookupIntra)
        {
            if (logger.IsInformationEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("-----------------------------------------------------------");
                foreach (IGrouping<NetworkRoute, LinkConfiguration> grouping in resultLookup)
                {
                    sb.AppendFormat("  {0}\r\n", grouping.Key.Id);
                    foreach (LinkConfiguration linkConfiguration in grouping)
                    {
                        sb.AppendFormat("    {0}->{1} {2}\r\n", linkConfiguration.Link.Source, linkConfiguration.Link.Destination, linkConfiguration.SupportedConnection);
                    }
                }
                sb.AppendLine("-----------------------------------------------------------");

                sb.AppendLine("Results for subnets");
                sb.AppendLine("-----------------------------------------------------------");
                foreach (IGrouping<Subnet, LinkConfiguration> grouping in resultLookupIntra)
                {
                    sb.AppendFormat("  {0}\r\n", grouping.Key.Id);
                    foreach (LinkConfiguration linkConfiguration in grouping)
                    {
                        sb.AppendFormat("    {0}->{1} {2}\r\n", linkConfiguration.Link.Source, linkConfiguration.Link.Destination, linkConfiguration.SupportedConnection);
                    }
                }
                sb.AppendLine("-----------------------------------------------------------");
                logger.TraceInformation(new TraceEntry($"Results for routes").SetDetailedMessage(sb.ToString()));
            }
            
        }

        /// <summary>
        /// Sets up listeners and then senders, waits for results, then tears everything down and
        /// returns the links that succeeded; duplicate service Ids would make ToDictionary throw,
        /// but each Id comes from a new Guid.
        /// </summary>
        private static IEnumerable<LinkConfiguration> StartDetection(
            List<LinkConfiguration> links,
            IEnumerable<ControllerInfo> serviceControllers,
            TimeSpan timeout,
            IInstanceLogger logger,
            ServicePortal servicePortal)
        {
            // Several controllers may share an address, which is why a lookup is used rather than
            // a dictionary.
            ILookup<IPAddress, ControllerInfo> serviceControllerAddressLookUp = serviceControllers.ToLookup(info => info.IpAddress);

            Dictionary<string, ITestListener> serviceIdLookUpListener = InitializeListeners(links, serviceControllerAddressLookUp, servicePortal, logger)
                .ToDictionary(service => service.ServiceId);

            Dictionary<string, ITestSender> serviceIdLookUpSender = InitializeSenders(links, serviceControllerAddressLookUp, servicePortal, logger)
                .ToDictionary(service => service.ServiceId);

            List<LinkConfiguration> resultList = new List<LinkConfiguration>();
            // Signalled when the number of result events reaches the number of links, so the wait
            // can end before the timeout.
            var resetEvent = new ManualResetEvent(false);
            int count = 0;

            // Listeners may raise results from other threads, so the list and counter are changed
            // under a lock on resultList.
            var linkEventHandler = new EventHandler<NetworkTestEventArg>((o, e) =>
            {
                try
                {
                    lock (resultList)
                    {
                        if (e.Success)
                        {
                            resultList.Add(e.Configuration);
                        }

                        // Failed results count too; the event is set once as many answers have
                        // arrived as there are links, whether or not they succeeded.
                        ++count;

                        logger.TracePerformance("Received link response from {0} {1}", e.Configuration, e.Success);

                        // If any link has no listener or sender, fewer answers arrive than
                        // links.Count and the wait runs for the full timeout.
                        if (count >= links.Count)
                        {
                            resetEvent.Set();
                        }
                    }
                }
                catch (Exception exception)
                {
                    logger.TraceDebug(exception, "Error handling listeners reply");
                }
            });
            // Failed entries are collected and removed after the loop, because a Dictionary cannot
            // be changed while it is being enumerated.
            List<string> faultyListeners = new List<string>();
            // Listeners are subscribed and started before any sender starts, so every running
            // listener is already receiving when test traffic is sent.
            foreach (KeyValuePair<string, ITestListener> pair in serviceIdLookUpListener)
            {
                try
                {
                    pair.Value.OnResult += linkEventHandler;
                    pair.Value.Start(TestParameters);
                }
                catch (Exception e)
                {
                    logger.TraceDebug(e, "could not start the listener {0}", pair.Value.ServiceId);
                    faultyListeners.Add(pair.Key);

                    try
                    {
                        // A listener that failed to start is stopped on a best-effort basis; an
                        // error from Stop is dropped so it cannot end the loop.
                        pair.Value.Stop();
                    }
                    catch
                    {
                        // ignored
                    }

                }
            }

            foreach (string listenerId in faultyListeners)
            {
                serviceIdLookUpListener.Remove(listenerId);
            }

            logger.TraceDebug("Begin starting sender services");
            List<string> faultySenders = new List<string>();
            foreach (KeyValuePair<string, ITestSender> pair in serviceIdLookUpSender)
            {

                try
                {
                    pair.Value.Start(TestParameters);
                }
                catch (Exception e)
                {
                    logger.TraceDebug(e, "could not start the sender {0}", pair.Value.ServiceId);
                    faultySenders.Add(pair.Key);

                    try
                    {
                        pair.Value.Stop();
                    }
                    catch
                    {
                        // ignored
                    }
                }

            }
            logger.TraceDebug("End starting sender services");
            foreach (string senderId in faultySenders)
            {
                serviceIdLookUpSender.Remove(senderId);
            }

            // With no running services no result can arrive, so the wait is skipped and an empty
            // list comes back at once.
            if ((serviceIdLookUpListener.Count + serviceIdLookUpSender.Count) > 0)
            {
                // The return value of WaitOne is ignored: a timeout and a complete set of results
                // go down the same path.
                resetEvent.WaitOne(timeout);
            }
            
            logger.TraceDebug("Begin closing services");
            foreach (KeyValuePair<string, ITestListener> pair in serviceIdLookUpListener)
            {

                try
                {
                    // The handler is removed before Stop, so a result raised during shutdown does
                    // not reach resultList.
                    pair.Value.OnResult -= linkEventHandler;
                    pair.Value.Stop();
                }
                catch (Exception e)
                {
                    logger.TraceDebug(e, "could not stop the listener");
                }
            }
            foreach (KeyValuePair<string, ITestSender> pair in serviceIdLookUpSender)
            {

                try
                {
                    pair.Value.Stop();
                }
                catch (Exception e)
                {
                    logger.TraceDebug(e, "could not stop the sender");
                }
            }
            logger.TraceDebug("End closing services");

            // Every controller passed in is cleaned up, including ones that hosted no service, and
            // a failure on one host is logged and does not stop the rest.
            logger.TraceDebug("destroying the {0} on each redirector", NetworkDetectionServiceDomain);
            foreach (ControllerInfo serviceController in serviceControllers)
            {
                try
                {
                    servicePortal.CreateServiceHostProxy(serviceController.GspotAddress).DestroyServiceDomain(NetworkDetectionServiceDomain);
                }
                catch (Exception e)
                {
                    logger.TraceDebug(e, "Failed to destroy NetworkServiceDomain on {0}", serviceController.GspotAddress);
                }
            }

            // Closed only after all handlers have been removed, so no handler can still call Set
            // on it.
            resetEvent.Close();
            // Results are in arrival order, with no duplicate or order checks.
            return resultList;
        }
    }
}
