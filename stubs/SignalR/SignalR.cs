// Stand-in for the ASP.NET SignalR 2 server: the hub types 044_LantedorMediaGateway calls. The real
// protocol (negotiation, transports, message bus, scale-out) would outgrow its callers, so the
// transport is plain and of its own: GET {app}signalr/connect opens a connection and answers one JSON
// line {"C":"<connection id>"}, then one JSON line {"H":hub,"M":method,"A":[arguments]} per hub call
// made to that connection (byte arrays as base64, as Json.NET writes them). GET
// {app}signalr/abort?connectionId=ID ends it (the hub's OnDisconnected with stopCalled true); a client
// that goes away ends it with stopCalled false.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR
{
    public class HubException : Exception
    {
        public HubException(string message) : base(message)
        {
        }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }

    public abstract class Hub : IDisposable
    {
        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected() => Task.FromResult(0);

        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

    public interface IDependencyResolver
    {
        object GetService(Type serviceType);

        void Register(Type serviceType, Func<object> activator);
    }

    public class DefaultDependencyResolver : IDependencyResolver
    {
        private readonly ConcurrentDictionary<Type, Func<object>> m_activators = new ConcurrentDictionary<Type, Func<object>>();

        public object GetService(Type serviceType)
        {
            return m_activators.TryGetValue(serviceType, out var activator) ? activator() : null;
        }

        public void Register(Type serviceType, Func<object> activator)
        {
            m_activators[serviceType] = activator;
        }
    }

    public class HubConfiguration
    {
        /// <summary>Hub calls kept for a connection whose client has not read them yet; the oldest go first.</summary>
        public int DefaultMessageBufferSize { get; set; } = 1000;
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public static class GlobalHost
    {
        public static IDependencyResolver DependencyResolver { get; set; } = new DefaultDependencyResolver();

        public static HubConfiguration Configuration { get; } = new HubConfiguration();

        public static IConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    internal sealed class ConnectionManager : IConnectionManager
    {
        /// <summary>
        /// The hub name here is always the type name; SignalR itself uses a HubName attribute's
        /// name when the hub type has one.
        /// </summary>
        public IHubContext GetHubContext<T>() where T : Hub => new HubContext(typeof(T).Name);

        private sealed class HubContext : IHubContext, IHubConnectionContext<object>
        {
            private readonly string m_hubName;

            public HubContext(string hubName)
            {
                m_hubName = hubName;
            }

            public IHubConnectionContext<dynamic> Clients => this;

            object IHubConnectionContext<object>.Client(string connectionId) => Client(connectionId);

            /// <summary>
            /// An unknown connection id throws here, while SignalR's Clients.Client gives a proxy
            /// whose calls reach nobody and raise no error.
            /// </summary>
            public object Client(string connectionId)
            {
                if (!Connection.All.TryGetValue(connectionId, out var connection))
                    throw new InvalidOperationException("No connection " + connectionId);
                return new ClientProxy(connection, m_hubName);
            }
        }
    }

    /// <summary>One open connection: the hub calls queued for its client and written in order.</summary>
    internal sealed class Connection
    {
        public static readonly ConcurrentDictionary<string, Connection> All = new ConcurrentDictionary<string, Connection>();

        private readonly Queue<string> m_pending = new Queue<string>();
        private readonly TaskCompletionSource<bool> m_ended = new TaskCompletionSource<bool>();
        private readonly SemaphoreSlim m_signal = new SemaphoreSlim(0);

        public string Id { get; } = Guid.NewGuid().ToString();

        public Task<bool> Ended => m_ended.Task;

        public Task Send(string line)
        {
            lock (m_pending)
            {
                if (m_ended.Task.IsCompleted)
                    throw new InvalidOperationException("Connection " + Id + " is closed");
                m_pending.Enqueue(line);
                while (m_pending.Count > Math.Max(1, GlobalHost.Configuration.DefaultMessageBufferSize))
                    m_pending.Dequeue();
            }
            m_signal.Release();
            return Task.FromResult(0);
        }

        public void End(bool stopCalled)
        {
            m_ended.TrySetResult(stopCalled);
            m_signal.Release();
        }

        /// <summary>Writes the queued calls to the client until the connection ends; true when ended by an abort.</summary>
        public async Task<bool> Pump(Stream output)
        {
            try
            {
                while (true)
                {
                    await m_signal.WaitAsync().ConfigureAwait(false);
                    if (m_ended.Task.IsCompleted)
                        break;
                    string line;
                    lock (m_pending)
                    {
                        if (m_pending.Count == 0)
                            continue;
                        line = m_pending.Dequeue();
                    }
                    var bytes = Encoding.UTF8.GetBytes(line + "\n");
                    await output.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                    await output.FlushAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                End(false);
            }
            return m_ended.Task.Result;
        }
    }

    internal sealed class ClientProxy : DynamicObject
    {
        private readonly Connection m_connection;
        private readonly string m_hubName;

        public ClientProxy(Connection connection, string hubName)
        {
            m_connection = connection;
            m_hubName = hubName;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = m_connection.Send(JsonConvert.SerializeObject(new { H = m_hubName, M = binder.Name, A = args }));
            return true;
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubConnectionContext<T>
    {
        T Client(string connectionId);
    }
}

namespace Owin
{
    using Microsoft.AspNet.SignalR;

    public static class OwinExtensions
    {
        /// <summary>Serves the hubs registered with the dependency resolver at {app}signalr.</summary>
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            return builder.Use(async (context, next) =>
            {
                var path = context.Request.Path;
                if (path.Equals("/signalr/connect", StringComparison.OrdinalIgnoreCase))
                    await Connect(context).ConfigureAwait(false);
                else if (path.Equals("/signalr/abort", StringComparison.OrdinalIgnoreCase))
                {
                    var query = context.Request.Uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2);
                    var id = query.Where(p => p[0] == "connectionId").Select(p => Uri.UnescapeDataString(p[1])).FirstOrDefault();
                    if (id != null && Connection.All.TryGetValue(id, out var connection))
                        connection.End(true);
                    context.Response.StatusCode = 200;
                }
                else
                    await next().ConfigureAwait(false);
            });
        }

        private static async Task Connect(IOwinContext context)
        {
            var connection = new Connection();
            Connection.All[connection.Id] = connection;
            context.Response.StatusCode = 200;
            context.ListenerContext.Response.SendChunked = true;
            context.ListenerContext.Response.ContentType = "application/json";
            await connection.Send(JsonConvert.SerializeObject(new { C = connection.Id })).ConfigureAwait(false);
            // This stub never calls OnConnected, unlike SignalR, which calls it when a client
            // connects to a hub.
            var stopCalled = await connection.Pump(context.Response.Body).ConfigureAwait(false);
            Connection.All.TryRemove(connection.Id, out _);
            foreach (var hubType in HubTypes())
            {
                // A hub type that the resolver does not know is skipped here; SignalR's default
                // hub activator creates such a hub itself when the resolver gives null.
                var hub = GlobalHost.DependencyResolver.GetService(hubType) as Hub;
                if (hub == null)
                    continue;
                hub.Context = new HubCallerContext(connection.Id);
                try
                {
                    await hub.OnDisconnected(stopCalled).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    hub.Dispose();
                }
            }
        }

        private static IEnumerable<Type> HubTypes()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (Exception) { continue; }
                foreach (var type in types)
                    if (!type.IsAbstract && typeof(Hub).IsAssignableFrom(type))
                        yield return type;
            }
        }
    }
}
