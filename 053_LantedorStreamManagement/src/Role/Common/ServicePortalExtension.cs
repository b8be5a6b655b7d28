/*
 * Builds gspot URLs and asks the ServicePortal for a proxy: a domain proxy under the
 * RedirectorDomain path of a host address, or a host proxy addressed by a server's Id or Guid.
 */
using System;
using Lantedor.ServiceModel;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.Common
{
	public static class ServicePortalExtension
	{
		public static ServiceDomainProxy GetDomainProxy(this ServicePortal servicePortal, string hostAddress)
		{
			var theUrl = $"gspot://{hostAddress}/RedirectorDomain/";
			return servicePortal.CreateServiceDomainProxy(theUrl);
		}

		public static ServiceHostProxy GetHostProxy(this ServicePortal servicePortal, LantedorServer lantedorServer)
		{
			// Both GetHostProxy overloads form the same URL; this one reads the Guid from the
			// LantedorServer object.
			var theUrl = $"gspot://{lantedorServer.Id}";
			return servicePortal.CreateServiceHostProxy(theUrl);
		}

		public static ServiceHostProxy GetHostProxy(this ServicePortal servicePortal, Guid lantedorServerId)
		{
			var theUrl = $"gspot://{lantedorServerId}";
			return servicePortal.CreateServiceHostProxy(theUrl);
		}
	}
}
