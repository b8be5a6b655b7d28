using System;
using System.Net;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// Info returned to the caller of the SelectBestLantedorServer method of the LantedorServerSelector class.
    /// </summary>
    public class LantedorServerInfo
    {
        //============================================================
        // PUBLIC PROPERTIES
        //============================================================

        /// <summary>
        /// Gets or sets the cached Lantedor server id.
        /// </summary>
        /// <value>The cached Lantedor server id.</value>
        public Guid CachedLantedorServerId { get; set; }

        /// <summary>
        /// Gets or sets the Lantedor server.
        /// </summary>
        /// <value>The Lantedor server.</value>
        public LantedorServer LantedorServer { get; set; }

        /// <summary>
        /// Gets or sets the id of the chosen Lantedor service.
        /// </summary>
        /// <value>The id of the chosen Lantedor service.</value>
        public string LantedorServiceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the a new Lantedor service is Due.
        /// </summary>
        /// <value><c>true</c> if the a new Lantedor service is Due; otherwise, <c>false</c>.</value>
        public bool IsNewLantedorService { get; set; }

        /// <summary>
        /// Gets or sets the reason a Lantedor server was selected.
        /// </summary>
        /// <value>The reason a Lantedor server was selected.</value>
        public Selection SelectionReason { get; set; }

        /// <summary>
        /// Cached multicast endpoint.
        /// </summary>
        public IPEndPoint MulticastEndPoint { get; set; }

        //============================================================
        // PUBLIC METHODS
        //============================================================

        /// <summary>
        /// Creates a new instance of the <see cref="LantedorServerInfo"/> class.
        /// </summary>
        public LantedorServerInfo()
        {
            // Starts as not new, but the selector creates its instance with IsNewLantedorService
            // set to true and clears it only on a cache hit.
            IsNewLantedorService = false;
            // Empty rather than null, so the selector's IsNullOrEmpty check fills in the service
            // id from the outputted stream.
            LantedorServiceId = string.Empty;
            SelectionReason = Selection.None;
            // Placeholder endpoint (any address, port 0) so callers never see null when no cached
            // agent is found.
            MulticastEndPoint = new IPEndPoint(IPAddress.Any, 0);
        }

        /// <summary>
        /// Defines if the Lantedor server was returned by the Load Balancing algorithm.
        /// </summary>
        [Flags]
        public enum Selection
        {
            /// <summary>None</summary>
            None = 0,

            /// <summary>Proxy</summary>
            Proxy = 1,

            /// <summary>Closeset to source</summary>
            ClosestToSource = 2,

            /// <summary>Cache</summary>
            Cache = 4,

            /// <summary>Load balancing</summary>
            LoadBalancing = 8
        }

        //############################################################
        // OBJECT MEMBERS
        //############################################################

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Enum.GetName returns null for combined flags such as Proxy | Cache (value 5), so the
            // reason prints as blank in that case.
            return string.Format("LantedorServerInfo: LantedorServer={0}, SelectionReason={1}, IsNewLantedorService={2}", LantedorServer != null ? LantedorServer.Id.ToString() : "null", Enum.GetName(typeof (Selection), SelectionReason), IsNewLantedorService);
        }
    }
}
