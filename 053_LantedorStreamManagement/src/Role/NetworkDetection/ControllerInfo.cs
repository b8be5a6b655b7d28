using System;
using System.Net;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	/// <summary>
	/// Gspot Address holder.
	/// </summary>
	internal sealed class ControllerInfo
	{
		/// <summary>
		/// Identifies a controller by its Id. GspotAddress is built from the Id, not from
		/// IpAddress.
		/// </summary>
		private readonly Guid m_controllerId;
		private readonly IPAddress m_controllerAddress;

		/// <summary>
		/// Gets the ip address.
		/// </summary>
		/// <value>The ip address.</value>
		public IPAddress IpAddress
		{
			get { return m_controllerAddress; }
		}

		/// <summary>
		/// Gets the controller id.
		/// </summary>
		/// <value>The controller id.</value>
		public Guid ControllerId
		{
			get { return m_controllerId; }
		}

		/// <summary>
		/// Gets the gspot address.
		/// </summary>
		/// <value>The gspot address.</value>
		public string GspotAddress
		{
			get { return string.Format("gspot://{0}", ControllerId); }
		}

		/// <summary>
		/// Gets the address of the service.
		/// </summary>
		/// <param name="serviceDomain">The service domain.</param>
		/// <param name="serviceId">The service id.</param>
		/// <returns></returns>
		public string GetServiceAddress(string serviceDomain, string serviceId)
		{
			return string.Format("{0}/{1}/{2}", GspotAddress, serviceDomain, serviceId);
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="controllerId"></param>
		/// <param name="controllerAddress"></param>
		public ControllerInfo(Guid controllerId, IPAddress controllerAddress)
		{
			m_controllerId = controllerId;
			m_controllerAddress = controllerAddress;
		}
	}
}
