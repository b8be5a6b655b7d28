using System;
using System.Threading.Tasks;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.ServiceModel
{
    /// <summary>
    /// A service host reached through the portal by its address: creates domains and services on
    /// it. A service is created once per URI; a second request for the same URI reaches the first.
    /// </summary>
    public class ServiceHostProxy
    {
        private readonly ServicePortal m_portal;

        internal ServiceHostProxy(ServicePortal portal, string hostUri)
        {
            m_portal = portal;
            var host = portal.FindHost(hostUri);
            HostUri = host != null ? host.HostUri : (hostUri.EndsWith("/", StringComparison.Ordinal) ? hostUri : hostUri + "/");
        }

        /// <summary>The host's address, ending with '/'.</summary>
        public string HostUri { get; private set; }

        public bool IsHostAvailable
        {
            get { return m_portal.FindHost(HostUri) != null; }
        }

        private ServiceHost Host
        {
            get
            {
                var host = m_portal.FindHost(HostUri);
                if (host == null)
                    throw new InvalidOperationException("The service host " + HostUri + " is not available.");
                return host;
            }
        }

        public bool ServiceDomainExists(string serviceDomainId)
        {
            return Host.FindServiceDomain(serviceDomainId) != null;
        }

        public void CreateServiceDomain(string assemblySetId, string serviceDomainId, LoadingStrategyType loadingStrategy, string processName)
        {
            Host.GetOrCreateServiceDomain(new ServiceDomainCreationInfo(assemblySetId, serviceDomainId, loadingStrategy, processName));
        }

        /// <summary>The proxy of this host's service domain of that id.</summary>
        public ServiceDomainProxy CreateServiceDomainProxy(string serviceDomainId)
        {
            return m_portal.CreateServiceDomainProxy(HostUri + serviceDomainId.Trim('/') + "/");
        }

        public void DestroyServiceDomain(string serviceDomainId)
        {
            Host.DestroyServiceDomain(serviceDomainId);
        }

        /// <summary>
        /// Creates the service TImpl under the id in the domain (created as needed) unless one
        /// stands there already; either way hands out the service through its interface.
        /// </summary>
        /// <returns>True when the service was created by this call.</returns>
        public bool CreateServiceIfNotExist<TImpl, TIface>(ServiceDomainCreationInfo info, string serviceId, out TIface service)
            where TImpl : TIface
            where TIface : class
        {
            var created = CreateServiceIfNotExist(info, typeof(TImpl), serviceId);
            var uri = Host.FindServiceDomain(info.ServiceDomainId).Uri + serviceId;
            // A service another caller is still creating is waited for (at most 10 s): the proxy
            // is handed out once the service exists.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!created && !m_portal.IsPublished(uri) && watch.Elapsed < TimeSpan.FromSeconds(10))
                System.Threading.Thread.Sleep(20);
            service = m_portal.CreateServiceProxy<TIface>(uri);
            return created;
        }

        public bool CreateServiceIfNotExist<TImpl>(ServiceDomainCreationInfo info, string serviceId)
        {
            return CreateServiceIfNotExist(info, typeof(TImpl), serviceId);
        }

        public bool CreateServiceIfNotExist(ServiceDomainCreationInfo info, Type serviceType, string serviceId)
        {
            return Host.GetOrCreateServiceDomain(info).CreateServiceIfNotExist(serviceType, serviceId);
        }

        public IAsyncResult BeginIsHostAvailable(AsyncCallback callback, object state)
        {
            return Begin(() => IsHostAvailable, callback, state);
        }

        public bool EndIsHostAvailable(IAsyncResult asyncResult)
        {
            return ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginServiceDomainExists(string serviceDomainId, AsyncCallback callback, object state)
        {
            return Begin(() => ServiceDomainExists(serviceDomainId), callback, state);
        }

        public bool EndServiceDomainExists(IAsyncResult asyncResult)
        {
            return ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginCreateServiceIfNotExist<TImpl>(ServiceDomainCreationInfo info, string serviceId, AsyncCallback callback, object state)
        {
            return Begin(() => CreateServiceIfNotExist<TImpl>(info, serviceId), callback, state);
        }

        public bool EndCreateServiceIfNotExist(IAsyncResult asyncResult)
        {
            return ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        private static IAsyncResult Begin(Func<bool> call, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            Task.Run(() =>
            {
                bool value;
                try
                {
                    value = call();
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                    return;
                }
                result.Complete(value);
            });
            return result;
        }
    }
}
