using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// Represents a redirector stream
    /// </summary>
    internal class StreamRedirectorNode : StreamFilterNode
    {
        /// <summary>
        /// Versions on both sides of the redirector; their values are set by code outside this
        /// class.
        /// </summary>
        public Version OutputVersion { get; set; }
        public Version InputVersion { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamRedirectorNode"/> class.
		/// </summary>
        public StreamRedirectorNode(StreamRoute streamRoute, IFusionStreamUri outputtedFusionStream, Guid subnet)
            : base(streamRoute, outputtedFusionStream, subnet, Guids.StreamFilterRedirector)
		{
            // Port 0 is the only input and is fed the redirected stream's URI, so the redirector
            // forwards the same stream it outputs.
            FilterInputs = new Dictionary<int, string> { { 0, outputtedFusionStream.ToString() } };
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamRedirectorNode"/> class. 
        /// This constructor supports the Clone method.
		/// </summary>
		public StreamRedirectorNode(StreamRedirectorNode copy)
            : base(copy)
		{
		    // Shares the same dictionary instance as the copy, so a change to the inputs of one is
		    // visible in the other.
		    FilterInputs = copy.FilterInputs;
        }

		public override string ToString()
		{
			return string.Format("StreamRedirectorNode");
		}
	}
}
