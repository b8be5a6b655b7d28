using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lantedor.ServiceModel.GSpot;

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>
    /// A group of services on one host, each published on the portal under the domain's address
    /// and its id. A service is created once per id; destroying it withdraws it from the portal
    /// (its proxies are told it is lost) and disposes it.
    /// </summary>
    public class ServiceDomain
    {
        private readonly Dictionary<string, object> m_services = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly ServiceHost m_host;
        private static readonly TrustManager s_standaloneTrust = new TrustManager();

        /// <summary>A domain of its own, on a portal of its own, that no host serves.</summary>
        public ServiceDomain()
        {
            Portal = new ServicePortal();
            ServiceDomainId = "Default";
            Uri = GSpotProtocol.CreateUri("localhost") + ServiceDomainId + "/";
        }

        internal ServiceDomain(ServiceHost host, ServiceDomainCreationInfo info)
        {
            m_host = host;
            Portal = host.Portal;
            ServerGuid = host.ServerGuid;
            ServiceDomainId = info.ServiceDomainId;
            CreationInfo = info;
            Uri = host.HostUri + ServiceDomainId + "/";
            Portal.PublishService(Uri + "ServiceController", new ServiceController(this));
        }

        /// <summary>A service of the domain was destroyed.</summary>
        public event EventHandler<ServiceEventArgs> ServiceDestroyed;

        public System.Security.Cryptography.X509Certificates.X509Certificate2 ServerCertificate
        {
            get { return TrustManager.ServerCertificate; }
        }

        public ServicePortal Portal { get; private set; }

        /// <summary>The certificates of the server the domain runs on.</summary>
        public TrustManager TrustManager
        {
            get { return m_host == null ? s_standaloneTrust : m_host.TrustManager; }
        }

        /// <summary>Where the domain's host serves its services: this process, on the loopback address (no socket: calls are direct).</summary>
        public System.Net.IPEndPoint HostEndPoint
        {
            get { return new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0); }
        }
        /// <summary>The values the server process shares with every domain (the Directory it is connected to, ...).</summary>
        public GlobalStorage GlobalStorage
        {
            get { return GlobalStorage.Instance; }
        }

        public Guid ServerGuid { get; private set; }
        public string ServiceDomainId { get; private set; }
        public ServiceDomainCreationInfo CreationInfo { get; private set; }

        /// <summary>The domain's address, ending with '/'.</summary>
        public string Uri { get; private set; }

        public IEnumerable<ServiceInfo> Services
        {
            get
            {
                lock (m_services)
                    return m_services.Where(pair => pair.Value != this).Select(pair => new ServiceInfo(pair.Key, pair.Value.GetType().FullName, Uri + pair.Key)).ToList();
            }
        }

        /// <summary>The service of that id through its interface T, or null when there is none.</summary>
        public T GetService<T>(string serviceId) where T : class
        {
            lock (m_services)
            {
                object service;
                return m_services.TryGetValue(serviceId, out service) && service != this ? service as T : null;
            }
        }

        /// <summary>Publishes a service its caller created under the id; a platform service is then initialized in this domain.</summary>
        public void RegisterService(string serviceId, object service)
        {
            Guard.ArgumentNotNull(serviceId, nameof(serviceId));
            Guard.ArgumentNotNull(service, nameof(service));
            lock (m_services)
            {
                if (m_services.ContainsKey(serviceId))
                    throw new InvalidOperationException("A service " + serviceId + " already stands in the domain " + ServiceDomainId + ".");
                m_services.Add(serviceId, service);
            }
            Portal.PublishService(Uri + serviceId, service);
            var platformService = service as LantedorService;
            if (platformService != null && platformService.ServiceDomain == null)
                platformService.Initialize(this, serviceId, Uri + serviceId);
        }

        /// <summary>Creates the service of that type (with the arguments its constructor takes) unless the id is taken.</summary>
        /// <returns>True when the service was created by this call.</returns>
        public bool CreateServiceIfNotExist(Type serviceType, string serviceId, params object[] args)
        {
            Guard.ArgumentNotNull(serviceType, nameof(serviceType));
            lock (m_services)
            {
                if (m_services.ContainsKey(serviceId))
                    return false;
                // Reserved while the constructor runs, so a second caller does not create another.
                m_services.Add(serviceId, this);
            }
            object service;
            try
            {
                service = Activator.CreateInstance(serviceType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args ?? new object[0], null);
            }
            catch (TargetInvocationException ex)
            {
                lock (m_services)
                    m_services.Remove(serviceId);
                throw ex.InnerException;
            }
            catch
            {
                lock (m_services)
                    m_services.Remove(serviceId);
                throw;
            }
            lock (m_services)
                m_services.Remove(serviceId);
            RegisterService(serviceId, service);
            return true;
        }

        public Task CreateServiceAsync(Type serviceType, string serviceId, params object[] args)
        {
            return Task.Run(() => { CreateServiceIfNotExist(serviceType, serviceId, args); });
        }

        /// <summary>Withdraws the service from the portal and disposes it; nothing happens for an unknown id.</summary>
        public void DestroyService(string serviceId)
        {
            object service;
            lock (m_services)
            {
                if (serviceId == null || !m_services.TryGetValue(serviceId, out service) || service == this)
                    return;
                m_services.Remove(serviceId);
            }
            Portal.WithdrawService(Uri + serviceId);
            var disposable = service as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            ServiceDestroyed?.Invoke(this, new ServiceEventArgs(serviceId));
        }

        public Task DestroyServiceAsync(string serviceId)
        {
            return Task.Run(() => DestroyService(serviceId));
        }

        /// <summary>Ends the domain with all its services, once the caller has returned.</summary>
        public void AutoDestroy()
        {
            Task.Run(() =>
            {
                if (m_host == null || !m_host.DestroyServiceDomain(ServiceDomainId))
                    DestroyAllServices();
            });
        }

        internal void DestroyAllServices()
        {
            List<string> ids;
            lock (m_services)
                ids = m_services.Keys.ToList();
            foreach (var id in ids)
                DestroyService(id);
        }

        /// <summary>Whether a service of that id stands in the domain (054's CCTV keyboard publishes its client service once).</summary>
        public bool ServiceExists(string serviceId)
        {
            lock (m_services)
            {
                return m_services.ContainsKey(serviceId);
            }
        }
    }
}
