using System;
using System.Collections.Generic;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.ServiceModel
{
    /// <summary>
    /// Where services are published under a URI and reached by their interface. Services of this
    /// process are handed out as they are; a service withdrawn from the portal is reported lost
    /// to those that subscribed through <see cref="ServiceProxy"/>.
    /// </summary>
    public class ServicePortal : IServicePortal
    {
        private readonly Dictionary<string, object> m_services = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ServiceHost> m_hosts = new Dictionary<string, ServiceHost>(StringComparer.OrdinalIgnoreCase);
        private string m_localHost;

        /// <summary>
        /// Serves the host named by the server guid in this process. The first host added is the
        /// local one, which "/" addresses.
        /// </summary>
        public ServiceHost AddHost(Guid serverGuid)
        {
            var key = serverGuid.ToString();
            lock (m_hosts)
            {
                ServiceHost host;
                if (!m_hosts.TryGetValue(key, out host))
                    m_hosts.Add(key, host = new ServiceHost(this, serverGuid));
                if (m_localHost == null)
                    m_localHost = key;
                return host;
            }
        }

        /// <summary>The host this process serves at the address, or null when it is not served here.</summary>
        internal ServiceHost FindHost(string hostUri)
        {
            var name = Lantedor.ServiceModel.GSpot.GSpotProtocol.GetHost(hostUri ?? string.Empty);
            Guid serverGuid;
            if (Guid.TryParse(name, out serverGuid))
                name = serverGuid.ToString();
            lock (m_hosts)
            {
                if (name.Length == 0 || name.Equals("localhost", StringComparison.OrdinalIgnoreCase) || name.StartsWith("127.0.0.1", StringComparison.Ordinal))
                    name = m_localHost ?? string.Empty;
                ServiceHost host;
                return m_hosts.TryGetValue(name, out host) ? host : null;
            }
        }

        public ServiceHostProxy CreateServiceHostProxy(string hostUri)
        {
            Guard.ArgumentNotNull(hostUri, nameof(hostUri));
            return new ServiceHostProxy(this, hostUri);
        }

        public ServiceDomainProxy CreateServiceDomainProxy(string serviceDomainUri)
        {
            Guard.ArgumentNotNull(serviceDomainUri, nameof(serviceDomainUri));
            return new ServiceDomainProxy(this, serviceDomainUri.EndsWith("/", StringComparison.Ordinal) ? serviceDomainUri : serviceDomainUri + "/");
        }

        /// <summary>The address as published: a host served here is named by its server guid.</summary>
        private string Canonical(string uri)
        {
            if (uri == null || !uri.StartsWith(Lantedor.ServiceModel.GSpot.GSpotProtocol.SchemePrefix, StringComparison.OrdinalIgnoreCase))
                return uri;
            var name = Lantedor.ServiceModel.GSpot.GSpotProtocol.GetHost(uri);
            var host = FindHost(uri);
            var path = uri.Substring(Lantedor.ServiceModel.GSpot.GSpotProtocol.SchemePrefix.Length + name.Length).TrimEnd('/');
            return (host != null ? host.HostUri.TrimEnd('/') : Lantedor.ServiceModel.GSpot.GSpotProtocol.SchemePrefix + name) + path;
        }

        /// <summary>Whether a service is published under the URI.</summary>
        public bool IsPublished(string uri)
        {
            uri = Canonical(uri);
            lock (m_services)
                return uri != null && m_services.ContainsKey(uri);
        }

        public void PublishService(string uri, object service)
        {
            Guard.ArgumentNotNull(uri, nameof(uri));
            Guard.ArgumentNotNull(service, nameof(service));
            uri = Canonical(uri);
            lock (m_services)
                m_services[uri] = service;
        }

        public void WithdrawService(string uri)
        {
            object service;
            uri = Canonical(uri);
            lock (m_services)
            {
                if (!m_services.TryGetValue(uri, out service))
                    return;
                m_services.Remove(uri);
            }
            ServiceProxy.RaiseServiceLost(service, uri);
        }

        /// <summary>The service published under the URI, through its interface T.</summary>
        /// <exception cref="InvalidOperationException">Nothing is published there, or it does not implement T.</exception>
        public T CreateServiceProxy<T>(string uri) where T : class
        {
            object service;
            uri = Canonical(uri);
            lock (m_services)
            {
                if (uri == null || !m_services.TryGetValue(uri, out service))
                    throw new InvalidOperationException("No service is published at " + (uri ?? "(null)") + ".");
            }
            var proxy = service as T;
            if (proxy == null)
                throw new InvalidOperationException("The service at " + uri + " does not implement " + typeof(T).Name + ".");
            return proxy;
        }
    }

    /// <summary>Notice of a service proxy losing its service.</summary>
    public static class ServiceProxy
    {
        private static readonly Dictionary<object, EventHandler<ServiceLostEventArgs>> s_lostHandlers = new Dictionary<object, EventHandler<ServiceLostEventArgs>>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, object> s_requestTimeouts = new System.Runtime.CompilerServices.ConditionalWeakTable<object, object>();

        /// <summary>Sets how long a call through the proxy may take, in milliseconds (calls in this process are direct).</summary>
        public static void SetRequestTimeout(object proxy, int milliseconds)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            s_requestTimeouts.Remove(proxy);
            s_requestTimeouts.Add(proxy, milliseconds);
        }

        public static void SubscribeServiceLost(object proxy, EventHandler<ServiceLostEventArgs> handler)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            lock (s_lostHandlers)
            {
                EventHandler<ServiceLostEventArgs> existing;
                s_lostHandlers.TryGetValue(proxy, out existing);
                s_lostHandlers[proxy] = existing + handler;
            }
        }

        /// <summary>The same, for a proxy reached through its interface T.</summary>
        public static void SubscribeServiceLost<T>(this T proxy, EventHandler<ServiceLostEventArgs> handler) where T : class
        {
            SubscribeServiceLost((object)proxy, handler);
        }

        public static void UnsubscribeServiceLost<T>(this T proxy, EventHandler<ServiceLostEventArgs> handler) where T : class
        {
            UnsubscribeServiceLost((object)proxy, handler);
        }

        public static void UnsubscribeServiceLost(object proxy, EventHandler<ServiceLostEventArgs> handler)
        {
            if (proxy == null)
                return;
            lock (s_lostHandlers)
            {
                EventHandler<ServiceLostEventArgs> existing;
                if (!s_lostHandlers.TryGetValue(proxy, out existing))
                    return;
                existing -= handler;
                if (existing == null)
                    s_lostHandlers.Remove(proxy);
                else
                    s_lostHandlers[proxy] = existing;
            }
        }

        /// <summary>Calls a service operation on the thread pool, in the Begin/End pattern (051's file importer).</summary>
        public static IAsyncResult BeginCall<T1>(Action<T1> operation, T1 arg1, AsyncCallback callback, object state)
        {
            return BeginCall<object>(() => { operation(arg1); return null; }, callback, state);
        }

        public static IAsyncResult BeginCall<T1, TResult>(Func<T1, TResult> operation, T1 arg1, AsyncCallback callback, object state)
        {
            return BeginCall(() => operation(arg1), callback, state);
        }

        public static IAsyncResult BeginCall<T1, T2, TResult>(Func<T1, T2, TResult> operation, T1 arg1, T2 arg2, AsyncCallback callback, object state)
        {
            return BeginCall(() => operation(arg1, arg2), callback, state);
        }

        public static IAsyncResult BeginCall<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> operation, T1 arg1, T2 arg2, T3 arg3, AsyncCallback callback, object state)
        {
            return BeginCall(() => operation(arg1, arg2, arg3), callback, state);
        }

        /// <summary>The operation's result; rethrows what the operation threw.</summary>
        public static TResult EndCall<TResult>(IAsyncResult asyncResult)
        {
            return (TResult)((AsyncResult<object>)asyncResult).EndInvoke();
        }

        /// <summary>Waits for an operation with no result; rethrows what it threw.</summary>
        public static void EndCall(IAsyncResult asyncResult)
        {
            ((AsyncResult<object>)asyncResult).EndInvoke();
        }

        private static IAsyncResult BeginCall<TResult>(Func<TResult> call, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<object>(callback, state);
            System.Threading.Tasks.Task.Run(() =>
            {
                object value;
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

        internal static void RaiseServiceLost(object service, string uri)
        {
            EventHandler<ServiceLostEventArgs> handlers;
            lock (s_lostHandlers)
            {
                if (!s_lostHandlers.TryGetValue(service, out handlers))
                    return;
                s_lostHandlers.Remove(service);
            }
            handlers(service, new ServiceLostEventArgs(uri));
        }
    }
}

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>Base of the platform's hostable services: a service logger and disposal done once.</summary>
    public abstract class LantedorService : Lantedor.ServiceModel.ServiceInterfaces.ILantedorService, IDisposable
    {
        private IInstanceLogger m_serviceLogger;

        public bool IsDisposed { get; private set; }

        /// <summary>The domain the service was created in; null for a service its caller created itself.</summary>
        public ServiceDomain ServiceDomain { get; private set; }

        /// <summary>The portal through which the service reaches others.</summary>
        public ServicePortal ServicePortal { get; private set; }

        /// <summary>The name of the service in its domain.</summary>
        public string ServiceId { get; private set; }

        /// <summary>The address under which the service is published.</summary>
        public string ServiceUri { get; private set; }

        /// <summary>Called by the domain once the service is published: sets its place, then runs <see cref="OnInitialize"/>.</summary>
        internal void Initialize(ServiceDomain domain, string serviceId, string serviceUri)
        {
            ServiceDomain = domain;
            ServicePortal = domain.Portal;
            ServiceId = serviceId;
            ServiceUri = serviceUri;
            OnInitialize();
        }

        /// <summary>Has the service's domain destroy it, once the caller has returned.</summary>
        protected void AutoDestroy()
        {
            if (ServiceDomain != null)
                ServiceDomain.DestroyServiceAsync(ServiceId);
        }

        /// <summary>Runs once the service is published in its domain.</summary>
        protected virtual void OnInitialize()
        {
        }

        protected IInstanceLogger ServiceLogger
        {
            get { return m_serviceLogger ?? (m_serviceLogger = GlobalLogManager.CreateInstanceLogger(this)); }
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            OnDispose();
            if (m_serviceLogger != null)
                m_serviceLogger.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>By default, waits for <see cref="OnDisposeAsync"/>.</summary>
        protected virtual void OnDispose()
        {
            OnDisposeAsync().GetAwaiter().GetResult();
        }

        protected virtual System.Threading.Tasks.Task OnDisposeAsync()
        {
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
