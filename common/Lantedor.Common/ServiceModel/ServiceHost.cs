using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.ServiceModel
{
    /// <summary>
    /// The service host of one server, served in this process: its service domains, each created
    /// once by id. Every domain is loaded here, whatever its loading strategy names.
    /// </summary>
    public class ServiceHost
    {
        private readonly Dictionary<string, ServiceDomain> m_domains = new Dictionary<string, ServiceDomain>(StringComparer.OrdinalIgnoreCase);

        internal ServiceHost(ServicePortal portal, Guid serverGuid)
        {
            Portal = portal;
            ServerGuid = serverGuid;
            HostUri = GSpotProtocol.CreateUri(serverGuid.ToString());
            TrustManager = new TrustManager();
        }

        /// <summary>The server's certificates, shared by its domains.</summary>
        public TrustManager TrustManager { get; private set; }

        public ServicePortal Portal { get; private set; }
        public Guid ServerGuid { get; private set; }
        public string HostUri { get; private set; }

        public ServiceDomain FindServiceDomain(string serviceDomainId)
        {
            lock (m_domains)
            {
                ServiceDomain domain;
                return serviceDomainId != null && m_domains.TryGetValue(serviceDomainId, out domain) ? domain : null;
            }
        }

        /// <summary>The domain of that id, created from the info when it does not exist yet.</summary>
        public ServiceDomain GetOrCreateServiceDomain(ServiceDomainCreationInfo info)
        {
            Guard.ArgumentNotNull(info, nameof(info));
            Guard.ArgumentNotNull(info.ServiceDomainId, "info.ServiceDomainId");
            lock (m_domains)
            {
                ServiceDomain domain;
                if (!m_domains.TryGetValue(info.ServiceDomainId, out domain))
                    m_domains.Add(info.ServiceDomainId, domain = new ServiceDomain(this, info));
                return domain;
            }
        }

        /// <summary>Destroys every service of the domain and removes it; false when there was none.</summary>
        public bool DestroyServiceDomain(string serviceDomainId)
        {
            ServiceDomain domain;
            lock (m_domains)
            {
                if (serviceDomainId == null || !m_domains.TryGetValue(serviceDomainId, out domain))
                    return false;
                m_domains.Remove(serviceDomainId);
            }
            domain.DestroyAllServices();
            return true;
        }

        public IList<ServiceDomain> ServiceDomains
        {
            get { lock (m_domains) return m_domains.Values.ToList(); }
        }
    }
}
