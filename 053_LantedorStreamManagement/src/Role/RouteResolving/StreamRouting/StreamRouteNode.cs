using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
	/// <summary>
	/// Base class for stream sources and targets
	/// </summary>
	public class StreamRouteNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StreamRouteNode"/> class.
		/// </summary>
        public StreamRouteNode(StreamRoute streamRoute, StreamRouteNodeType type, Guid subnet)
        {
            Type = type;
            Outputs = new Dictionary<int, StreamSubRoute>();
            Inputs = new Dictionary<int, StreamSubRoute>();
            Subnet = subnet;
            StreamRoute = streamRoute;
            Id = Guid.NewGuid();
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamRouteNode"/> class. This constructor supports the Clone method.
		/// </summary>
		public StreamRouteNode(StreamRouteNode copy)
		{
            Id = copy.Id;

			// Each sub-route is copied separately for inputs and outputs, so an edge shared by two
			// nodes becomes two distinct objects. SetRoute then reconnects their ends by node Id.
			Outputs = copy.Outputs.ToDictionary(x => x.Key, y => new StreamSubRoute(y.Value));
			Inputs = copy.Inputs.ToDictionary(x => x.Key, y => new StreamSubRoute(y.Value));
		    Subnet = copy.Subnet;
            Type = copy.Type;
		    // The copy still refers to the source route; call SetRoute to attach it to a cloned
		    // route.
		    StreamRoute = copy.StreamRoute;
        }

        /// <summary>
        /// A new Guid is created per node. Copies keep the same Id, which is how SetRoute finds the
        /// matching clone.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// This dictionary represents the input subroutes with their key based on their underlying input port in the parent node.
        /// </summary>
        public Dictionary<int, StreamSubRoute> Inputs { get; private set; }

        /// <summary>
        /// This dictionary represents the output subroutes with their key based on their underlying output port in the parent node.
        /// </summary>
        public Dictionary<int, StreamSubRoute> Outputs { get; private set; }
		
        /// <summary>
        /// Suite version for this node.
        /// </summary>
		public Version Version { get; set; } = FeatureVersions.Current;

        public StreamRoute StreamRoute { get; set; }
	    public Guid Subnet { get; set; }
		public StreamRouteNodeType Type { get; set; }

        /// <summary>
        /// Port 0 is treated as the primary port. These accessors throw KeyNotFoundException on a
        /// node that has no sub-route on port 0, such as a source with no inputs.
        /// </summary>
        public StreamSubRoute GetInputSubRoute()
        {
            return Inputs[0];
        }

        public StreamSubRoute GetOutputSubRoute()
        {
            return Outputs[0];
        }

        public StreamRouteNode GetRootNode()
        {
            return Inputs[0].Root.Node;
        }

        public StreamRouteNode GetTargetNode()
        {
            return Outputs[0].Target.Node;
        }

        /// <summary>
        /// Sets the route for input and output nodes.
        /// </summary>
        /// <param name="route">Route to set</param>
        public void SetRoute(StreamRoute route)
        {
            // Rebinds both directions so that every sub-route and its endpoints refer to nodes of
            // the new route.
            StreamRoute = route;

            Outputs.Values.ForEach(x => x.SetRoute(route));
            Inputs.Values.ForEach(x => x.SetRoute(route));
        }
    }
}
