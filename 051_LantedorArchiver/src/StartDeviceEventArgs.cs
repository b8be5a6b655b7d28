using System;
using System.Net;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Tells a listener which session context and network endpoint should start a device; both are
    /// fixed at construction.
    /// </summary>
    internal class StartDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public Guid Context { get; private set; }

        /// <summary>
        /// Gets the IP end point.
        /// </summary>
        /// <value>The IP end point.</value>
        public IPEndPoint IpEndPoint { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartDeviceEventArgs"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="endPoint">The end point.</param>
        public StartDeviceEventArgs(Guid context, IPEndPoint endPoint)
        {
            // The endpoint is stored as given, without a null check.
            Context = context;
            IpEndPoint = endPoint;
        }
    }
}
