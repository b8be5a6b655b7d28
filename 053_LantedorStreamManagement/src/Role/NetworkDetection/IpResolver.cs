using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	/// <summary>
	/// Resolves/Caches the IpAdresses for controllers.
	/// </summary>
	internal sealed class IpResolver
	{
		/// <summary>
		/// This cache is keyed by server Id and is never refreshed or evicted. Address changes
		/// after the first lookup are not seen by this instance.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, IPAddress> m_addressList;

		/// <summary>
		/// Ctor
		/// </summary>
		public IpResolver()
		{
			m_addressList = new ConcurrentDictionary<Guid, IPAddress>();
		}

		/// <summary>
		/// Gets the ip address.
		/// </summary>
		/// <param name="server">The server.</param>
		/// <returns></returns>
		public IPAddress GetIpAddress(LantedorServer server)
		{
			// Uses the first private address. A server with no private addresses caches null, so
			// IsValid keeps returning false for it.
			return m_addressList.GetOrAdd(server.Id,
										  guid => server.PrivateAddressList.IPAddresses.FirstOrDefault());
		}

		/// <summary>
		/// Determines whether the specified server has a valid ip address.
		/// </summary>
		/// <param name="server">The server.</param>
		/// <returns>
		/// 	<c>true</c> if the specified server is valid; otherwise, <c>false</c>.
		/// </returns>
		public bool IsValid(LantedorServer server)
		{
			return GetIpAddress(server) != null;
		}
	}
}
