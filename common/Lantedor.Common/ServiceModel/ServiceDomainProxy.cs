namespace Lantedor.ServiceModel
{
    /// <summary>A service domain reached by its address; its services are reached by id.</summary>
    public class ServiceDomainProxy
    {
        private readonly ServicePortal m_portal;

        internal ServiceDomainProxy(ServicePortal portal, string serviceDomainUri)
        {
            m_portal = portal;
            ServiceDomainUri = serviceDomainUri;
        }

        /// <summary>The domain's address, ending with '/'.</summary>
        public string ServiceDomainUri { get; private set; }

        /// <summary>Destroys the service of that id in the domain, when this process serves the domain.</summary>
        public void DestroyService(string serviceId)
        {
            var host = m_portal.FindHost(ServiceDomainUri);
            var domain = host == null ? null : host.FindServiceDomain(ServiceDomainUri.TrimEnd('/').Substring(ServiceDomainUri.TrimEnd('/').LastIndexOf('/') + 1));
            if (domain != null)
                domain.DestroyService(serviceId);
        }

        public T CreateServiceProxy<T>(string serviceId) where T : class
        {
            return m_portal.CreateServiceProxy<T>(ServiceDomainUri + serviceId);
        }
    }
}
