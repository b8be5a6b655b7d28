/*
 * Builds 053's route-resolving objects directly and checks the rules they apply. It covers graph
 * weights under Dijkstra, the subnet parent tree and tree layer, cached lookups, owner lists,
 * balancing, server selection, the allow list, availability checks and throttling. The data-layer
 * caches load from SQL Server in their constructors, so Stored creates one without running its
 * constructor and fills its private lock and dictionary by reflection. Small IDataAccess classes
 * expose just the caches a test needs, with null for the rest. One of them throws on its first
 * server read so a checker's retry can be observed.
 */
using System;
using System.Linq;
using System.Net;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.AgentManagement.LoadBalancing;
using Lantedor.StreamManagement.Configuration;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Role;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.RequestThrottling;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight;
using Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.WeightedGraph;
using Xunit;

namespace Tests.MediaRouter
{
    /// <summary>The rules 053's route resolving rests on: the subnet graph's weights, server balancing, who may ask, how many at once.</summary>
    public class RouteRulesTests
    {
        /// <summary>
        /// Three subnet ids shared by the graph helpers. Graph always adds all three as nodes, and
        /// Path searches from A to C.
        /// </summary>
        private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

        /// <summary>
        /// Each tuple is from, to, allowed transports and a flag. The flag fills the second and
        /// fourth RouteGraphWeight arguments, and edges are added only from Item1 to Item2.
        /// </summary>
        private static WeightedGraph<Guid, RouteWeight> Graph(params Tuple<Guid, Guid, NetworkTransports, bool>[] routes)
        {
            var graph = new WeightedGraph<Guid, RouteWeight>();
            foreach (var id in new[] { A, B, C })
                graph.AddNodeToGraph(new RouteGraphNode(id));
            foreach (var route in routes)
                graph.GetNode(route.Item1).AddConnectedNode(graph.GetNode(route.Item2), new RouteGraphWeight(route.Item3, route.Item4, false, route.Item4, false));
            return graph;
        }

        private static Guid[] Path(WeightedGraph<Guid, RouteWeight> graph)
        {
            // Dijkstra from A to C. Each node's Context is its subnet Guid, so the result is the
            // subnet path, empty when C cannot be reached.
            return new DijkstraAlgorithm<Guid, RouteWeight>(null) { Graph = graph }.FindOptimalPath(A, C).Select(n => n.Context).ToArray();
        }

        [Fact]
        public void The_route_graph_counts_a_multicast_chain_as_one_hop_prefers_fewer_hops_then_multicast_and_needs_redirecting_subnets_between()
        {
            // An edge that allows every transport, multicast included, can carry on a multicast
            // chain.
            var all = NetworkTransports.Multicast | NetworkTransports.Udp | NetworkTransports.Tcp;
            // Only through B.
            Assert.Equal(new[] { A, B, C }, Path(Graph(Tuple.Create(A, B, all, true), Tuple.Create(B, C, all, true))));
            // A multicast chain counts as one hop: through B by multicast beats a direct TCP route...
            Assert.Equal(new[] { A, B, C }, Path(Graph(Tuple.Create(A, B, all, true), Tuple.Create(B, C, all, true), Tuple.Create(A, C, NetworkTransports.Tcp, true))));
            // ...but once the chain breaks (B to C without multicast), the direct route has fewer hops.
            Assert.Equal(new[] { A, C }, Path(Graph(Tuple.Create(A, B, all, true), Tuple.Create(B, C, NetworkTransports.Tcp, true), Tuple.Create(A, C, NetworkTransports.Tcp, true))));
            // Routes lead one way only.
            Assert.Empty(Path(Graph(Tuple.Create(C, A, all, true))));

            // At equal hops, multicast ranks before TCP; a subnet with no redirector cannot be crossed.
            var multicast = new RouteGraphWeight(NetworkTransports.Multicast, true, false, true, false);
            var tcp = new RouteGraphWeight(NetworkTransports.Tcp, true, false, true, false);
            // A CompareTo result below zero means the left weight ranks as the better route.
            Assert.True(multicast.CompareTo(tcp) < 0);
            // AddWeight joins two hops. Here the fourth argument is true on both hops, while
            // throughPlainSubnet has it false on its first hop, and that chain must rank worse.
            var throughRedirector = new RouteGraphWeight(NetworkTransports.Tcp, true, false, true, false).AddWeight(tcp);
            var throughPlainSubnet = new RouteGraphWeight(NetworkTransports.Tcp, true, false, false, false).AddWeight(new RouteGraphWeight(NetworkTransports.Tcp, false, false, true, false));
            Assert.True(throughRedirector.CompareTo(throughPlainSubnet) < 0);
        }

        /// <summary>
        /// The stored network routes as the data layer's cache holds them. The cache loads its
        /// table from SQL Server in its constructor, which does not run here, so the test fills it
        /// as that load would.
        /// </summary>
        private static NetworkRouteDataAccess StoredRoutes(params NetworkRoute[] routes)
        {
            return Stored<NetworkRouteDataAccess, NetworkRoute>(routes);
        }

        /// <summary>A data layer cache filled with the objects, as its load would fill it.</summary>
        private static TAccess Stored<TAccess, TObject>(params TObject[] objects) where TAccess : DataAccessObjectCached<TObject, Guid> where TObject : IDataObject, new()
        {
            // GetUninitializedObject skips the constructor and its database load, so every field
            // starts null or zero.
            var access = (TAccess)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TAccess));
            var cached = typeof(DataAccessObjectCached<TObject, Guid>);
            const System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Only the lock and the value dictionary are set, looked up by their private names on
            // the generic base type. If either field is renamed, GetField returns null and this
            // line throws.
            cached.GetField("m_lock", field).SetValue(access, new System.Threading.ReaderWriterLockSlim());
            // Keyed by each object's Identity as a Guid. ToDictionary throws on a duplicate key,
            // so every stored object needs its own Id.
            cached.GetField("m_oValues", field).SetValue(access, objects.ToDictionary(o => (Guid)o.Identity));
            return access;
        }

        private static NetworkRoute Route(Guid from, Guid to, int properties)
        {
            // Properties is what marks a parent link: the test below passes 1 for a link of the
            // tree and 0 for a plain route.
            return new NetworkRoute { Id = Guid.NewGuid(), SubnetFrom = from, SubnetTo = to, Properties = properties };
        }

        /// <summary>
        /// Only NetworkRoute is set; every other cache is null, so the tree layer must read nothing
        /// else for the test to pass.
        /// </summary>
        private sealed class RoutesOnly : IDataAccess
        {
            public NetworkRouteDataAccess NetworkRoute { get; set; }
            public LantedorServerDataAccess LantedorServer => null;
            public IpRangeDataAccess IpRange => null;
            public StreamFilterDataAccess StreamFilter => null;
            public StreamFilterAgentDataAccess StreamFilterAgent => null;
            public StreamOwnerDataAccess StreamOwner => null;
            public StreamSourceDataAccess StreamSource => null;
            public SubnetDataAccess Subnet => null;
            public StreamLocatorDataAccess StreamLocator => null;
        }

        [Fact]
        public void The_subnet_tree_climbs_parent_links_to_where_source_and_consumer_meet_and_puts_a_redirector_in_each_subnet_between()
        {
            Guid source = Guid.NewGuid(), parent = Guid.NewGuid(), top = Guid.NewGuid(), consumer = Guid.NewGuid(), apart = Guid.NewGuid();
            // Parent links have Properties set; a plain route (Properties 0) is no link of the tree.
            var routes = StoredRoutes(Route(source, parent, 1), Route(parent, top, 1), Route(consumer, top, 1), Route(source, consumer, 0), Route(apart, Guid.NewGuid(), 0));
            // The second argument is where the path starts. From source the path climbs to parent
            // and then top, and consumer's own chain also reaches top, so it ends by stepping down
            // to consumer.
            Assert.Equal(new[] { source, parent, top, consumer }, routes.GetHierarchicalRoute(consumer, source));
            Assert.Equal(new[] { consumer, top, parent, source }, routes.GetHierarchicalRoute(source, consumer));
            // Starting at parent, the climb begins at parent itself and then goes through top to
            // consumer.
            Assert.Equal(new[] { parent, top, consumer }, routes.GetHierarchicalRoute(consumer, parent));
            // The same subnet at both ends gives a one-element route.
            Assert.Equal(new[] { source }, routes.GetHierarchicalRoute(source, source));
            // With no common parent, the consumer's whole chain follows the source's.
            Assert.Equal(new[] { apart, top, consumer }, routes.GetHierarchicalRoute(consumer, apart));

            // The tree layer: a camera's stream in the source subnet reaches the consumer through a redirector in the parent, then in the top subnet.
            var route = new StreamRoute();
            // The URI is built from two random N-format Guids, since only its form matters to the
            // route.
            var camera = new StreamSourceNode(route, Lantedor.Net.Streaming.FusionStreamUriBuilder.Create("rtsp://127.0.0.1/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N")).Build(), source);
            var client = new StreamConsumerNode(route, consumer, NetworkTransports.Tcp);
            route.AddNodeToRoute(camera);
            route.AddNodeToRoute(client, true);
            route.Connect(camera, 0, client, 0);
            // EvaluateSubnets must put redirector nodes between camera and client, one for each
            // subnet the tree route passes through.
            new TreeSubnetLayer(new RoutesOnly { NetworkRoute = routes }, GlobalLogManager.CreateInstanceLogger(this)).EvaluateSubnets(route, null);
            var chain = new System.Collections.Generic.List<StreamRouteNode>();
            // Walks from the client toward the camera by GetRootNode, so the node nearest the
            // client comes first and top is listed before parent.
            for (StreamRouteNode node = client.GetRootNode(); node != camera; node = node.GetRootNode())
                chain.Add(node);
            Assert.All(chain, node => Assert.IsType<StreamRedirectorNode>(node));
            Assert.Equal(new[] { top, parent }, chain.Select(node => node.Subnet));
        }

        /// <summary>
        /// A cache that stores nothing and answers every request with the same route.
        /// </summary>
        private sealed class OneCachedRoute : IRouteResolvingCache
        {
            public IStreamRoute Route;
            public void AddStreamRoute(IStreamRouteRequest request, IStreamRoute streamRoute) { }
            public IStreamRoute TryGetStreamRoute(IStreamRouteRequest request) => Route;
            public bool RemoveStreamRoute(IStreamRouteRequest request) => false;
            public void ClearCache() { }
        }

        [Fact]
        public void The_synchronous_lookup_answers_a_cached_route_at_the_current_version()
        {
            var route = new StreamRoute();
            route.AddNodeToRoute(new StreamConsumerNode(route, A, NetworkTransports.Tcp) { Version = new Version(5, 2) }, true);
            // With null as the first argument, the answer must come from the cache alone.
            var resolver = new StreamRouteResolver(null, new OneCachedRoute { Route = route });
            var request = new StreamRouteRequest(Lantedor.Net.Streaming.FusionStreamUriBuilder.Create("rtsp://127.0.0.1/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N")).Build(), string.Empty, "test");
            // The cached consumer node carries version 5.2, yet the returned target must report
            // FeatureVersions.Current.
            Assert.Equal(FeatureVersions.Current, resolver.GetStreamRoute(request).TargetEndPoint.Version);
        }

        [Fact]
        public void Owners_removed_while_the_owners_are_walked_leave_the_walk_going()
        {
            var owners = new StreamOwnerList();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            owners.AddStreamOwners(new[] { first, second }.Select(id => new Lantedor.Net.Streaming.Sdp.Media.StreamOwnerInfo(id, Lantedor.Net.Streaming.Sdp.Media.StreamProviderType.Archiver, 0, true, null)));
            var walked = new System.Collections.Generic.List<Guid>();
            // Removing the current owner inside the foreach must not stop the loop. Both owners
            // are visited in insertion order, and the list ends empty.
            foreach (var owner in owners)
            {
                walked.Add(owner.OwnerId);
                owners.RemoveStreamOwners(new[] { owner.OwnerId });
            }
            Assert.Equal(new[] { first, second }, walked);
            Assert.Empty(owners);
        }

        [Fact]
        public void Round_robin_turns_through_a_subnets_servers_and_keeps_each_subnet_apart()
        {
            // Round robin keeps a separate turn per subnet: the call for B in between does not
            // move A's turn.
            var balancing = new RoundRobinLoadBalancing();
            var servers = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            var other = new[] { Guid.NewGuid() };
            Assert.Equal(servers[0], balancing.SelectBestLantedorServer(A, servers));
            Assert.Equal(other[0], balancing.SelectBestLantedorServer(B, other));
            Assert.Equal(servers[1], balancing.SelectBestLantedorServer(A, servers));
            Assert.Equal(servers[2], balancing.SelectBestLantedorServer(A, servers));
            // The fourth call for A wraps back to the first server.
            Assert.Equal(servers[0], balancing.SelectBestLantedorServer(A, servers));
            // An empty server list gives Guid.Empty from both strategies.
            Assert.Equal(Guid.Empty, balancing.SelectBestLantedorServer(C, new Guid[0]));
            Assert.Equal(Guid.Empty, new NoLoadBalancing().SelectBestLantedorServer(C, new Guid[0]));
        }

        /// <summary>
        /// Reports every server as available, so availability never removes a candidate.
        /// </summary>
        private sealed class AllAvailable : ILantedorServerAvailabilityGetter
        {
            public int UnavailableLantedorServerCount => 0;
            public System.Collections.Generic.IEnumerable<Guid> UnavailableLantedorServers => new Guid[0];
            public bool IsAvailable(Guid lantedorServerId) => true;
        }

        [Fact]
        public void A_source_owners_server_that_hosts_no_agent_leaves_the_choice_to_load_balancing()
        {
            Guid ownerId = Guid.NewGuid();
            // The owner's server is in subnet A but has SupportedAgentTypes 0, while other, also
            // in A, has 1. The owner's server is passed over and the choice goes to round robin.
            var ownersServer = new LantedorServer { Id = Guid.NewGuid(), Subnet = A, SupportedAgentTypes = 0 };
            var other = new LantedorServer { Id = Guid.NewGuid(), Subnet = A, SupportedAgentTypes = 1 };
            // Both caches are created without their constructors. sources gets its DataAccess
            // back-reference, and the three caches are set on data through their properties by
            // reflection.
            var data = (DataAccess)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DataAccess));
            var sources = (StreamSourceDataAccess)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(StreamSourceDataAccess));
            sources.DataAccess = data;
            typeof(DataAccess).GetProperty("LantedorServer").SetValue(data, Stored<LantedorServerDataAccess, LantedorServer>(other, ownersServer));
            typeof(DataAccess).GetProperty("StreamOwner").SetValue(data, Stored<StreamOwnerDataAccess, StreamOwner>(new StreamOwner { Id = ownerId, LantedorServer = ownersServer.Id }));
            typeof(DataAccess).GetProperty("StreamSource").SetValue(data, sources);

            // A camera in subnet A whose owner's server is in A too, redirected in A.
            var route = new StreamRoute();
            var uri = Lantedor.Net.Streaming.FusionStreamUriBuilder.Create("rtsp://127.0.0.1/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N")).Build();
            var camera = new StreamSourceNode(route, uri, A) { StreamLocatorIds = new Guid[0] };
            camera.StreamOwners.AddStreamOwners(new[] { new Lantedor.Net.Streaming.Sdp.Media.StreamOwnerInfo(ownerId, Lantedor.Net.Streaming.Sdp.Media.StreamProviderType.Archiver, 0, true, null) });
            var redirector = new StreamRedirectorNode(route, uri, A);
            route.AddNodeToRoute(camera);
            route.AddNodeToRoute(redirector, true);
            route.Connect(camera, 0, redirector, 0);

            // Round robin starts with the first server listed.
            var info = new LantedorServerSelector(data, new RoundRobinLoadBalancing(), null, new AllAvailable()).SelectBestLantedorServer(route, A, redirector);
            // The ?. turns a missing choice into a failed Equal instead of a
            // NullReferenceException.
            Assert.Equal(other.Id, info.LantedorServer?.Id);
        }

        [Fact]
        public void The_allow_list_lets_every_address_through_until_one_is_listed()
        {
            using (var list = new AddressAllowedList())
            {
                // An empty list blocks nothing. Once one address is added only listed addresses
                // pass, and removing the last one opens the list to every address again.
                Assert.False(list.IsBlocked(IPAddress.Parse("10.0.0.7")));
                list.AddAddress(IPAddress.Loopback);
                Assert.False(list.IsBlocked(IPAddress.Loopback));
                Assert.True(list.IsBlocked(IPAddress.Parse("10.0.0.7")));
                list.RemoveAddress(IPAddress.Loopback);
                Assert.False(list.IsBlocked(IPAddress.Parse("10.0.0.7")));
            }
        }

        private sealed class ServersAfterOneFailure : IDataAccess
        {
            private int m_reads;
            public LantedorServerDataAccess Servers;
            public NetworkRouteDataAccess NetworkRoute => null;
            /// <summary>
            /// The post-increment compares before counting, so only the very first read throws and
            /// every later read returns Servers.
            /// </summary>
            public LantedorServerDataAccess LantedorServer => m_reads++ == 0 ? throw new InvalidOperationException("The database is unreachable.") : Servers;
            public IpRangeDataAccess IpRange => null;
            public StreamFilterDataAccess StreamFilter => null;
            public StreamFilterAgentDataAccess StreamFilterAgent => null;
            public StreamOwnerDataAccess StreamOwner => null;
            public StreamSourceDataAccess StreamSource => null;
            public SubnetDataAccess Subnet => null;
            public StreamLocatorDataAccess StreamLocator => null;
        }

        [Fact]
        public void A_server_check_whose_first_pass_fails_tells_the_server_available_on_a_later_pass()
        {
            var server = new LantedorServer { Id = Guid.NewGuid() };
            var portal = new Lantedor.ServiceModel.ServicePortal();
            // The server id is added as a host on the portal the checker is given.
            portal.AddHost(server.Id);
            var available = new System.Threading.ManualResetEventSlim();
            using (var checker = new LantedorServerAvailabilityChecker(server.Id, new ServersAfterOneFailure { Servers = Stored<LantedorServerDataAccess, LantedorServer>(server) }, portal))
            {
                checker.LantedorServerAvailable += (sender, e) => available.Set();
                // The next pass follows the checker's 10 s wait.
                Assert.True(available.Wait(TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public void The_throttler_refuses_requests_beyond_the_pending_limit()
        {
            var throttler = new RequestThrottler(ApplicationConfiguration.Instance)
            {
                MaxPendingStreamRequestCount = 1,
            };
            // One request runs at a time on each of the two executors built from the configuration.
            var configured = ApplicationConfiguration.Instance;
            // The local concurrency of 50 comes from the configuration. With 50 running and 1
            // pending allowed, 200 blocked requests go past both limits, so at least one must be
            // refused.
            Assert.Equal(50, throttler.MaxLocalStreamRequestConcurrency);
            var gate = new System.Threading.ManualResetEventSlim();
            // Each continuation blocks on the gate, so every accepted request stays inside the
            // throttler until the gate is set.
            System.Collections.Generic.IEnumerator<IContinuation> Blocked()
            {
                gate.Wait();
                yield break;
            }
            var started = Enumerable.Range(0, 200).Select(i =>
            {
                try
                {
                    throttler.BeginExecute(Blocked(), false, null, null);
                    return true;
                }
                catch (Exception ex)
                {
                    // The refusal is matched by the exception's type name rather than by its type.
                    Assert.Equal("TooManyRequestException", ex.GetType().Name);
                    return false;
                }
            }).ToList();
            // Setting the gate after every attempt has been made lets the accepted requests
            // finish.
            gate.Set();
            Assert.Contains(false, started);
        }
    }
}
