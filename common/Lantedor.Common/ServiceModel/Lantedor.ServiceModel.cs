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
    public class ServicePortal
    {
        private readonly Dictionary<string, object> m_services = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void PublishService(string uri, object service)
        {
            Guard.ArgumentNotNull(uri, nameof(uri));
            Guard.ArgumentNotNull(service, nameof(service));
            lock (m_services)
                m_services[uri] = service;
        }

        public void WithdrawService(string uri)
        {
            object service;
            lock (m_services)
            {
                if (!m_services.TryGetValue(uri, out service))
                    return;
                m_services.Remove(uri);
            }
            ServiceProxy.RaiseServiceLost(service);
        }

        /// <summary>The service published under the URI, through its interface T.</summary>
        /// <exception cref="InvalidOperationException">Nothing is published there, or it does not implement T.</exception>
        public T CreateServiceProxy<T>(string uri) where T : class
        {
            object service;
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
        private static readonly Dictionary<object, EventHandler> s_lostHandlers = new Dictionary<object, EventHandler>();

        public static void SubscribeServiceLost(object proxy, EventHandler handler)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            lock (s_lostHandlers)
            {
                EventHandler existing;
                s_lostHandlers.TryGetValue(proxy, out existing);
                s_lostHandlers[proxy] = existing + handler;
            }
        }

        public static void UnsubscribeServiceLost(object proxy, EventHandler handler)
        {
            if (proxy == null)
                return;
            lock (s_lostHandlers)
            {
                EventHandler existing;
                if (!s_lostHandlers.TryGetValue(proxy, out existing))
                    return;
                existing -= handler;
                if (existing == null)
                    s_lostHandlers.Remove(proxy);
                else
                    s_lostHandlers[proxy] = existing;
            }
        }

        internal static void RaiseServiceLost(object service)
        {
            EventHandler handlers;
            lock (s_lostHandlers)
            {
                if (!s_lostHandlers.TryGetValue(service, out handlers))
                    return;
                s_lostHandlers.Remove(service);
            }
            handlers(service, EventArgs.Empty);
        }
    }
}

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>Base of the platform's hostable services: a service logger and disposal done once.</summary>
    public abstract class LantedorService : IDisposable
    {
        private IInstanceLogger m_serviceLogger;

        public bool IsDisposed { get; private set; }

        protected ILogger ServiceLogger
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

        protected virtual void OnDispose()
        {
        }
    }
}
