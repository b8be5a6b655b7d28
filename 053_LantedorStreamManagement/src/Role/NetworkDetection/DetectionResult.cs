/*
 * Holds the outcome of a network capacity detection as two lookups of tested link configurations:
 * one grouped by route between subnets, one grouped by subnet. FormatResultResultXml turns both
 * lookups into an XML report, calling GetLinkNode for each link. UpdateRoutesState matches route
 * groups to datastore routes by BoRouteGuid. It ORs each direction's links into transport flags
 * through GetTestedNetworkTransports and ConvertNetwork, then sets the two flags. Those flags read
 * false until UpdateRoutesState has run on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	/// <summary>
	/// Holds the results returns by <see cref="INetworkDetectionTester.DetectNetworkCapacityAsync"/>
	/// </summary>
	internal class DetectionResult
	{
		/// <summary>
		/// Shared result whose two lookups are both empty. Its XML has empty RouteResults and
		/// SubnetResult elements. UpdateRoutesState on it finds no routes, so both Any checks give
		/// false.
		/// </summary>
		public static readonly DetectionResult s_emptyDetectionResult;

		private readonly ILookup<Subnet, LinkConfiguration> m_intraSubnetResults;
		private readonly ILookup<NetworkRoute, LinkConfiguration> m_routeResults;

		static DetectionResult()
		{
			IEnumerable<LinkConfiguration> linkConfigurations = Enumerable.Empty<LinkConfiguration>();
			// The key selectors never run because the source is empty; they only fix the key types
			// of the two lookups.
			s_emptyDetectionResult = new DetectionResult(linkConfigurations.ToLookup(x => new NetworkRoute()), 
			                                             linkConfigurations.ToLookup(x => new Subnet()));
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="routeResults"></param>
		/// <param name="intraSubnetResults"></param>
		public DetectionResult(ILookup<NetworkRoute, LinkConfiguration> routeResults, ILookup<Subnet, LinkConfiguration> intraSubnetResults)
		{
			m_routeResults = routeResults;
			m_intraSubnetResults = intraSubnetResults;
		}

		/// <summary>
		/// Gets the intra subnet results.
		/// </summary>
		/// <value>The intra subnet results.</value>
		public ILookup<Subnet, LinkConfiguration> IntraSubnetResults
		{
			get { return m_intraSubnetResults; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is discrepancy found.
		/// </summary>
		/// <value><c>true</c> if this instance is discrepancy found; otherwise, <c>false</c>.</value>
		public bool IsDiscrepancyFound { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is any route over configured.
		/// </summary>
		/// <value><c>true</c> if this instance is any route over configured; otherwise, <c>false</c>.</value>
		public bool IsAnyRouteOverConfigured { get; private set; }

		/// <summary>
		/// Gets the route results.
		/// </summary>
		/// <value>The route results.</value>
		public ILookup<NetworkRoute, LinkConfiguration> RouteResults
		{
			get { return m_routeResults; }
		}

		/// <summary>
		/// Formats the result result XML.
		/// </summary>
		/// <returns></returns>
		public XElement FormatResultResultXml()
		{
			// Route groups are written first, under RouteResults, then subnet groups under
			// SubnetResult. Each group becomes one element holding one Link element per link
			// configuration.
			XElement results = new XElement("NetworkDetectionResult");
			XElement routes = new XElement("RouteResults");
			foreach (IGrouping<NetworkRoute, LinkConfiguration> linkConfiguration in m_routeResults)
			{
				XElement routeResult = new XElement("NetworkRoute",
				                                    new XAttribute("from", linkConfiguration.Key.SubnetFrom),
				                                    new XAttribute("to", linkConfiguration.Key.SubnetTo),
				                                    new XAttribute("usePrivateAddress", linkConfiguration.Key.UsePrivateAddress));
				routeResult.Add(linkConfiguration.Select(GetLinkNode).ToArray());
				routes.Add(routeResult);
			}

			XElement subnetResult = new XElement("SubnetResult");
			foreach (IGrouping<Subnet, LinkConfiguration> linkConfiguration in m_intraSubnetResults)
			{
				XElement subnet = new XElement("Subnet", new XAttribute("guid", linkConfiguration.Key.Id));
				subnet.Add(linkConfiguration.Select(GetLinkNode).ToArray());
				subnetResult.Add(subnet);
			}

			results.Add(routes, subnetResult);
			return results;
		}

		/// <summary>
		/// Updates the datastore with detection results.
		/// </summary>
		/// <param name="datastoreProxy">The DataStore proxy.</param>
		public void UpdateRoutesState(IDatastoreProxy datastoreProxy)
		{
			IWFEntity entityManager = datastoreProxy.EntityManager;

			// Regroups the route groupings by datastore route guid, so both directions of one
			// route, and any other NetworkRoute keys sharing that guid, are handled together.
			ILookup<Guid, IGrouping<NetworkRoute, LinkConfiguration>> boRouteGuidTogroupings = m_routeResults.ToLookup(resultGrouping => resultGrouping.Key.BoRouteGuid);

			// This query is deferred: it runs again, calling GetEntity again, each time
			// boRouteInfos is enumerated, and the delegate enumerates it three times. Guids with
			// no entity are dropped. Groupings whose subnets match neither direction of the entity
			// are ignored.
			var boRouteInfos = boRouteGuidTogroupings.Select(guidGrouping => new
			{
				guidGrouping,
				boroute = entityManager.GetEntity<IBORoute>(guidGrouping.Key)
			}).Where(e => e.boroute != null)
			                .Select(e => new
			{
				e.boroute,
				firstRouteWayLinks = e.guidGrouping // When Source = EndPoint1, Destination = EndPoint2
				                      .Where(grouping => grouping.Key.SubnetFrom == e.boroute.EndPoint1)
				                      .Where(grouping => grouping.Key.SubnetTo == e.boroute.EndPoint2)
				                      .SelectMany(grouping => grouping, (grouping, linkConfig) => linkConfig),
				secondRouteWayLinks = e.guidGrouping // When Source = EndPoint2, Destination = EndPoint1
				                       .Where(grouping => grouping.Key.SubnetFrom == e.boroute.EndPoint2)
				                       .Where(grouping => grouping.Key.SubnetTo == e.boroute.EndPoint1)
				                       .SelectMany(grouping => grouping, (grouping, linkConfig) => linkConfig)
			});

			((IWorkItemQueuer)entityManager).QueueAndWaitUpdateWorkItem(delegate
			                                         {
				                                         // Each direction becomes the OR of its links'
				                                         // transports; a direction with no matching links is
				                                         // set to NetworkTransports.None.
				                                         foreach (var boRouteInfo in boRouteInfos)
				                                         {
					                                         IBORoute boRoute = boRouteInfo.boroute;
					                                         boRoute.DetectedTransportsFrom1To2 = GetTestedNetworkTransports(boRouteInfo.firstRouteWayLinks);
					                                         boRoute.DetectedTransportsFrom2To1 = GetTestedNetworkTransports(boRouteInfo.secondRouteWayLinks);
				                                         }
				                                         // Only the 1-to-2 direction is examined, and routes
				                                         // detected as None are skipped. Example:
				                                         // SupportedTransports TCP | UDPUnicast with detected
				                                         // TCP counts as a discrepancy.
				                                         IsDiscrepancyFound = boRouteInfos.Select(info => info.boroute)
				                                                                          .Any(route => route.DetectedTransportsFrom1To2 != NetworkTransports.None &&
				                                                                                        route.DetectedTransportsFrom1To2 != route.SupportedTransports);
				                                         // The > compares the enum's underlying integer
				                                         // values, not flag subsets, so the result depends on
				                                         // the numeric values of the flags involved.
				                                         IsAnyRouteOverConfigured = boRouteInfos.Select(info => info.boroute)
				                                                                                .Any(route => route.DetectedTransportsFrom1To2 != NetworkTransports.None &&
				                                                                                              route.SupportedTransports > route.DetectedTransportsFrom1To2);
			                                         });


		}

		/// <summary>
		/// Any connection type other than the three handled throws ArgumentOutOfRangeException,
		/// which propagates out of GetTestedNetworkTransports and the update work item.
		/// </summary>
		private static NetworkTransports ConvertNetwork(ConnectionType type)
		{
			switch (type)
			{
				case ConnectionType.Tcp:
					return NetworkTransports.TCP;
				case ConnectionType.Unicast:
					return NetworkTransports.UDPUnicast;
				case ConnectionType.Multicast:
					return NetworkTransports.UDPMulticast;
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// The source attribute holds only the source IP address, while destination holds the whole
		/// endpoint including its port. Multicast links add their multicast address, which
		/// MulticastEndPoint parses from its stored string on first access.
		/// </summary>
		private static XElement GetLinkNode(LinkConfiguration linkConfiguration)
		{
			XElement linkxmlNode = new XElement("Link", new XAttribute("source", linkConfiguration.Link.Source.Address),
			                                    new XAttribute("destination", linkConfiguration.Link.Destination), 
			                                    new XAttribute("connection", linkConfiguration.SupportedConnection));

			var multicastLink = linkConfiguration as MulticastLinkConfiguration;
			if (multicastLink != null)
			{
				linkxmlNode.Add(new XAttribute("multicastAdress", multicastLink.MulticastEndPoint.Address.ToString()));
			}

			return linkxmlNode;
		}

		/// <summary>
		/// Starts from None, so an empty sequence yields None. Example: links with Tcp, Tcp and
		/// Multicast give TCP | UDPMulticast; repeated types add nothing.
		/// </summary>
		private static NetworkTransports GetTestedNetworkTransports(IEnumerable<LinkConfiguration> linkConfigurations)
		{
			return linkConfigurations
				.Aggregate(NetworkTransports.None,
				           (acc, current) => acc | ConvertNetwork(current.SupportedConnection));
		}
	}
}
