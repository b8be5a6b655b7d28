/*
 * Every member that needs the live domain looks it up again through the shared portal, first the
 * host by address and then the domain by path. Nothing is cached, so a host or domain that appears
 * or disappears shows up at the next call. The lookups that must succeed go through Domain, which
 * throws. DestroyService and unsubscribing use quiet lookups instead and do nothing when the
 * domain is gone. The async members run the same synchronous code on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ServiceModel.Publishing;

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
            // Takes the address's last segment as the domain id. For an address ending "/x/d/",
            // TrimEnd gives ".../x/d", and the text after the final '/' is "d".
            var domain = host == null ? null : host.FindServiceDomain(ServiceDomainUri.TrimEnd('/').Substring(ServiceDomainUri.TrimEnd('/').LastIndexOf('/') + 1));
            if (domain != null)
                domain.DestroyService(serviceId);
        }

        public T CreateServiceProxy<T>(string serviceId) where T : class
        {
            // Depends on the trailing '/': the domain ".../d/" and the id "s" join into ".../d/s".
            return m_portal.CreateServiceProxy<T>(ServiceDomainUri + serviceId);
        }

        /// <summary>A service of the domain was destroyed.</summary>
        public event EventHandler<ServiceEventArgs> ServiceDestroyed
        {
            // Subscribing goes through Domain, so it throws when the host or the domain is
            // missing. Unsubscribing uses FindDomain and is skipped silently in that case.
            add { Domain.ServiceDestroyed += value; }
            remove
            {
                var domain = FindDomain();
                if (domain != null)
                    domain.ServiceDestroyed -= value;
            }
        }

        public IEnumerable<ServiceInfo> GetServices()
        {
            return Domain.Services;
        }

        public Task<IEnumerable<ServiceInfo>> GetServicesAsync()
        {
            return Task.Run(() => GetServices());
        }

        public IAsyncResult BeginDestroyService(string serviceId, AsyncCallback callback, object state)
        {
            // An exception from DestroyService is passed to Complete instead of being lost on the
            // worker thread. The return after it keeps Complete from running a second time.
            var result = new AsyncResult(callback, state);
            Task.Run(() =>
            {
                try
                {
                    DestroyService(serviceId);
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                    return;
                }
                result.Complete(null);
            });
            return result;
        }

        public void EndDestroyService(IAsyncResult asyncResult)
        {
            ((AsyncResult)asyncResult).EndInvoke();
        }

        /// <summary>The domain this proxy addresses.</summary>
        /// <exception cref="ServiceHostUnreachableException">No host serves the address.</exception>
        /// <exception cref="ServiceDomainNotFoundException">The host has no such domain.</exception>
        private ServiceDomain Domain
        {
            get
            {
                if (m_portal.FindHost(ServiceDomainUri) == null)
                    throw new ServiceHostUnreachableException(ServiceDomainUri);
                var domain = FindDomain();
                if (domain == null)
                    throw new ServiceDomainNotFoundException(ServiceDomainUri);
                return domain;
            }
        }

        private ServiceDomain FindDomain()
        {
            var host = m_portal.FindHost(ServiceDomainUri);
            // Strips the scheme prefix and the host from the address, then trims '/' from both
            // ends, so ".../x/d/" becomes "x/d".
            var path = ServiceDomainUri.Substring(Lantedor.ServiceModel.GSpot.GSpotProtocol.SchemePrefix.Length + Lantedor.ServiceModel.GSpot.GSpotProtocol.GetHost(ServiceDomainUri).Length).Trim('/');
            return host == null ? null : host.FindServiceDomain(path);
        }
    }
}
