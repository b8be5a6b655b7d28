using System.Collections.Generic;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>Published by each domain under "ServiceController": answers which services the domain holds.</summary>
    internal sealed class ServiceController : IServiceController
    {
        private readonly ServiceDomain m_domain;

        public ServiceController(ServiceDomain domain)
        {
            m_domain = domain;
        }

        public IEnumerable<ServiceInfo> GetServices()
        {
            return m_domain.Services;
        }
    }
}
