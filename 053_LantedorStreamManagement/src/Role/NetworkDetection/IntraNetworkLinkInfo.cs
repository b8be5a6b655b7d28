using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	/// <summary>
	/// Contains a detectable link with its subnet.
	/// </summary>
	internal sealed class IntraNetworkLinkInfo
	{
		/// <summary>
		/// Pairs one link to test with the subnet it stays inside. This is the intra-subnet
		/// counterpart of InterNetworkLinkConfig.
		/// </summary>
		private readonly LinkConfiguration m_linkConfiguration;
		private readonly Subnet m_subnet;

        /// <summary>
        /// Gets the link configuration.
        /// </summary>
        /// <value>The link configuration.</value>
        public LinkConfiguration LinkConfiguration
		{
			get { return m_linkConfiguration; }
		}

		/// <summary>
		/// For IntraNetworkLink only.
		/// </summary>
		public Subnet Subnet
		{
			get { return m_subnet; }
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="subnet"></param>
		/// <param name="linkConfiguration"></param>
		public IntraNetworkLinkInfo(Subnet subnet, LinkConfiguration linkConfiguration)
		{
			// No null checks are made; both values are stored as given.
			m_subnet = subnet;
			m_linkConfiguration = linkConfiguration;
		}
	}
}
