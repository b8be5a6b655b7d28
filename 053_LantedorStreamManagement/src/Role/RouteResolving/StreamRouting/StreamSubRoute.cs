using System;
using System.Linq;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// An edge between two nodes: data flows from Root, the upstream output, to Target, the
    /// downstream input.
    /// </summary>
    public class StreamSubRoute
    {
        public StreamSubRoute(StreamRoute streamRoute)
        {
            StreamRoute = streamRoute;
            Root = new EndPoint();
            Target = new EndPoint();
            // Both transports start as All and are narrowed by the layers.
            SupportedTransport = NetworkTransports.All;
            ComputedTransport = NetworkTransports.All;

            IsShareable = true;
            IsDefault = false;
            UsePrivateAddress = false;
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="StreamSubRoute"/> class. This constructor supports the Clone method.
		/// </summary>
		public StreamSubRoute(StreamSubRoute copy)
        {
            StreamRoute = copy.StreamRoute;
            // The clone copies the EndPoint wrappers, but they still point to the original nodes
            // until SetRoute rebinds them by Id.
            Root = new EndPoint(copy.Root);
            Target = new EndPoint(copy.Target);
            SupportedTransport = copy.SupportedTransport;
            ComputedTransport = copy.ComputedTransport;

            IsShareable = copy.IsShareable;
            IsDefault = copy.IsDefault;
            UsePrivateAddress = copy.UsePrivateAddress;
        }

        public bool IsShareable { get; set; }

        /// <summary>
        ///  Represents the root node of the sub route.
        /// </summary>
        public EndPoint Root { get; set; }

        /// <summary>
        /// Represents the network transport supported on target endpoint.
        /// </summary>
        public NetworkTransports SupportedTransport { get; set; }

        /// <summary>
        /// Represents the computed network transport that could be used to reach target endpoint from root endpoint.
        /// </summary>
        public NetworkTransports ComputedTransport { get; set; }

        /// <summary>
        /// Represents the target node of the sub route.
        /// </summary>
        public EndPoint Target { get; set; }

        /// <summary>
        /// Indicates if the private address of the host must be used.
        /// </summary>
        public bool UsePrivateAddress { get; set; }

        /// <summary>
        /// Represents the parent stream route of the sub route.
        /// </summary>
        public StreamRoute StreamRoute { get; set; }

        /// <summary>
        /// Indicates if next node is the default route or if we disabled it because the StreamingBehaviour is alterned
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Return the endpoint that is not the one in parameters
        /// </summary>
        public EndPoint GetRemoteEndPoint(EndPoint endpoint)
        {
            // The comparison is by reference, so passing an EndPoint copy that is not Root returns
            // Root.
            return endpoint == Root ? Target : Root;
        }

        /// <summary>
        /// Sets the route for input and output nodes.
        /// </summary>
        /// <param name="route">Route to set</param>
        public void SetRoute(StreamRoute route)
        {
            StreamRoute = route;

            // First throws if the route has no node with the matching Id, so a route must contain
            // both ends before it is rebound.
            Root.Node = route.Nodes.First(x => x.Id == Root.Node.Id);
            Target.Node = route.Nodes.First(x => x.Id == Target.Node.Id);
        }

        public class EndPoint
        {
            public EndPoint()
            { }

            /// <summary>
		    /// Initializes a new instance of the <see cref="EndPoint"/> class. This constructor supports the Clone method.
		    /// </summary>
		    public EndPoint(EndPoint copy)
            {
                Id = copy.Id;
                Node = copy.Node;
            }

            public Int32 Id { get; set; }
            public StreamRouteNode Node { get; set; }
        }
    }
}
