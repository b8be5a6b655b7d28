namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	/// <summary>
	/// Contains a detectable link with its network route.
	/// </summary>
	internal class InterNetworkLinkConfig
	{
		/// <summary>
		/// Pairs one link to test with the route configuration it belongs to. Both values are fixed
		/// at construction.
		/// </summary>
		private readonly LinkConfiguration m_linkConfiguration;
		private readonly NetworkRouteConfig m_networkRoute;

		/// <summary>
		/// Gets the link configuration.
		/// </summary>
		/// <value>The link configuration.</value>
		public LinkConfiguration LinkConfiguration
		{
			get { return m_linkConfiguration; }
		}

		/// <summary>
		/// Gets the network route.
		/// </summary>
		/// <value>The network route.</value>
		public NetworkRouteConfig NetworkRoute
		{
			get { return m_networkRoute; }
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="networkRoute"></param>
		/// <param name="linkConfiguration"></param>
		public InterNetworkLinkConfig(NetworkRouteConfig networkRoute, LinkConfiguration linkConfiguration)
		{
			// No null checks are made; callers supply both the route and the link.
			m_networkRoute = networkRoute;
			m_linkConfiguration = linkConfiguration;
		}
	}
}
