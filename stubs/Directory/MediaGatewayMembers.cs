// Part of the Directory server stand-in: what the Media Gateway (044) reads of the Directory. The
// file gives servers (addresses, web ports, networks), roles (servers, specific and private XML),
// cameras (stream addresses), users (archive viewing limitation) and the system's Media Router.
// The system's licence licenses nothing: every licence item asked for is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using Lantedor.VideoSurveillance.Common;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy : ILicenseManager, IReportManager
    {
        private ILogin m_login;
        private AppFilter m_filter = new AppFilter();

        /// <summary>A connection made by a client library before it logs on (through <see cref="Login"/>) to the Directory the endpoint names.</summary>
        public DirectoryProxy() : this(DirectoryServer.Running, ApplicationType.Undefined)
        {
            m_server?.Attach(this);
        }

        public IReportManager ReportManager => this;
        public ILicenseManager LicenseManager => this;

        public void LogOff() => Logoff();

        /// <summary>Refused: the licence of this Directory licenses nothing.</summary>
        public LicenseRequestError IncrementLicense(TLicenseInfo.LicenseItem item, int count)
        {
            return SystemConfiguration is BOSystemConfiguration configuration && configuration.GetLicenseItemMaxUsage(item) >= count
                ? LicenseRequestError.Success
                : LicenseRequestError.LicenseExceeded;
        }

        public void DecrementLicense(TLicenseInfo.LicenseItem item, int count)
        {
        }

        /// <summary>Routes the query to the roles of the Directory and gathers the answers they send back within the timeout.</summary>
        public async Task<ReportQueryAsyncResult> QueryAsync(IReportQuery query, TimeSpan timeout, CancellationToken token)
        {
            var answers = m_server.RouteQuery(query, LoggedOnServer);
            try
            {
                await Task.WhenAny(answers.Completion, Task.Delay(timeout, token)).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
            token.ThrowIfCancellationRequested();
            return new ReportQueryAsyncResult(answers.Results);
        }

        private int m_lastCookie;

        public event EventHandler<ReportQueryResultReceivedEventArgs> ReportQueryResultReceived;

        public event EventHandler<ReportQueryCompletedEventArgs> ReportQueryCompleted;

        /// <summary>Runs the query as QueryAsync does, then raises each answer and the end with the cookie returned here.</summary>
        public int BeginReportQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery query, TimeSpan timeout)
        {
            int cookie = Interlocked.Increment(ref m_lastCookie);
            RunReportQuery(query, timeout).ContinueWith(task =>
            {
                if (IsCancelled(cookie))
                    return;
                var results = task.Status == TaskStatus.RanToCompletion ? task.Result.Results : new List<ReportQueryResultReceivedEventArgs>();
                Answer(() =>
                {
                    foreach (var result in results)
                    {
                        result.MessageId = cookie;
                        ReportQueryResultReceived?.Invoke(this, result);
                    }
                    ReportQueryCompleted?.Invoke(this, Completion(task, cookie));
                });
            });
            return cookie;
        }

        public IAsyncResult BeginReportQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery query)
        {
            var pending = new ReportQueryAsyncResult();
            RunReportQuery(query, TimeSpan.FromMinutes(2)).ContinueWith(task =>
                pending.Complete(task.Status == TaskStatus.RanToCompletion ? task.Result.Results : new List<ReportQueryResultReceivedEventArgs>(), Completion(task, 0)));
            return pending;
        }

        /// <summary>A query no role can answer (not a report query) ends at once without answers.</summary>
        private Task<ReportQueryAsyncResult> RunReportQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery query, TimeSpan timeout)
        {
            var reportQuery = query as IReportQuery;
            return reportQuery == null
                ? Task.FromResult(new ReportQueryAsyncResult(new ReportQueryResultReceivedEventArgs[0]))
                : QueryAsync(reportQuery, timeout, CancellationToken.None);
        }

        private static ReportQueryCompletedEventArgs Completion(Task task, int cookie)
        {
            return new ReportQueryCompletedEventArgs
            {
                MessageId = cookie,
                Successful = task.Status == TaskStatus.RanToCompletion,
                Error = task.Status == TaskStatus.RanToCompletion ? ReportError.Success : ReportError.QueryError,
                ErrorSeverity = task.Status == TaskStatus.RanToCompletion ? Severity.Information : Severity.Error,
            };
        }

        public Task<WFEntityQueryResult> EntityQueryAsync(EntityQuery query)
        {
            return Task.Run(() => ExecuteEntityQuery(query));
        }

        public AppFilter GetFilter()
        {
            lock (m_filter)
            {
                var copy = new AppFilter();
                foreach (var entry in m_filter.InternalEntityFilter) copy.InternalEntityFilter[entry.Key] = entry.Value;
                foreach (var entry in m_filter.InternalEntityTypeFilter) copy.InternalEntityTypeFilter[entry.Key] = entry.Value;
                copy.InternalEventFilter.UnionWith(m_filter.InternalEventFilter);
                return copy;
            }
        }

        public void SetFilter(AppFilter filter)
        {
            lock (m_filter)
                m_filter = filter ?? new AppFilter();
        }

        public void AddFilter(AppFilter filter)
        {
            lock (m_filter)
            {
                foreach (var entry in filter.InternalEntityFilter) m_filter.InternalEntityFilter[entry.Key] = entry.Value;
                foreach (var entry in filter.InternalEntityTypeFilter) m_filter.InternalEntityTypeFilter[entry.Key] = entry.Value;
                m_filter.InternalEventFilter.UnionWith(filter.InternalEventFilter);
            }
        }

        public void AddFilter(TEventFilter filter)
        {
            lock (m_filter)
                m_filter.InternalEventFilter.UnionWith(filter);
        }

        public bool IsPrivilegeGranted(Guid privilege, Guid userId)
        {
            var user = m_server.Find(userId) as BOUser;
            return user != null && user.IsGranted(privilege);
        }

        /// <summary>Logs a connection on to the Directory: a user of the file with its password, or the platform's service account with a certificate.</summary>
        private sealed class DirectoryLogin : ILogin
        {
            private readonly DirectoryProxy m_proxy;

            public DirectoryLogin(DirectoryProxy proxy)
            {
                m_proxy = proxy;
            }

            public string ActualDirectoryEndpoint { get; private set; }
            public int DirectoryPort => 0;
            public IUserCredentials UserCredentials => null;

            public Task<LogonResult> LogOnAsync(int timeoutMilliseconds, string directory, ILoginCredential credential)
            {
                if (m_proxy.m_server == null || !string.Equals(directory, DirectoryServer.RunningEndpoint, StringComparison.OrdinalIgnoreCase))
                    return Task.FromResult(LogonResult.DirectoryNotFound);
                ActualDirectoryEndpoint = directory;
                if (credential is CertificateCredentials && credential.UserName == "Service")
                {
                    m_proxy.SetLoggedOnAsService();
                    return Task.FromResult(LogonResult.Success);
                }
                return Task.FromResult(LogonResult.InvalidCredentials);
            }
        }

        public void ClearFilter(TEventFilter filter)
        {
            lock (m_filter)
                m_filter.InternalEventFilter.ExceptWith(filter);
        }
    }

    public partial class BOCamera
    {
        /// <summary>The address of the camera's video, from the file's Stream attribute.</summary>
        public string Stream => Attributes.TryGetValue("Stream", out var stream) ? stream : null;
        public bool IsGhostCamera => Attributes.TryGetValue("Ghost", out var ghost) && bool.Parse(ghost);
        public bool IsFederated => false;
        public Lantedor.Synergis.Common.Enumerations.StreamUsage FederationStreamUsage => Lantedor.Synergis.Common.Enumerations.StreamUsage.Live;
        public Guid FederationUserId => Guid.Empty;

        /// <summary>The camera's one video stream, whatever the network and usage.</summary>
        public CameraStreams GetStreams(Guid networkId, Lantedor.Synergis.Common.Enumerations.StreamUsage usage)
        {
            var streams = new CameraStreams();
            if (Stream != null)
                streams.Add(Lantedor.Sentinel.Common.Config.Enumerations.StreamingType.Video, StreamingMode.Unicast, Stream);
            return streams;
        }
    }

    public partial class BOUser
    {
        public TimeSpan ArchiveViewingLimitation => Attributes.TryGetValue("ArchiveViewingLimitation", out var limit) ? TimeSpan.Parse(limit) : TimeSpan.Zero;
    }

    public partial class BOSystemConfiguration
    {
        /// <summary>The Media Router role, from the file's Locator attribute.</summary>
        public Guid LocatorId => Attributes.TryGetValue("Locator", out var locator) ? Guid.Parse(locator) : Guid.Empty;
    }

    /// <summary>A server of the file: its addresses (Addresses), web ports (WebPort, SecureWebPort), public end point and networks.</summary>
    public class BOServer : BOEntity, IBOServer
    {
        /// <summary>The IsInBackwardCompatibilityMode attribute of the server's element.</summary>
        public bool IsInBackwardCompatibilityMode => string.Equals(Attribute("IsInBackwardCompatibilityMode"), "true", StringComparison.OrdinalIgnoreCase);

        public BOServer(DirectoryServer server, Guid id) : base(server, id, EntityType.Server)
        {
        }

        private string Attribute(string name, string fallback) => Attributes.TryGetValue(name, out var value) ? value : fallback;

        /// <summary>The file's Addresses (or PrivateAddresses) attribute.</summary>
        private IEnumerable<string> Addresses => Attribute("Addresses", Attribute("PrivateAddresses", "127.0.0.1")).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

        public IList<ServerNetworkInterface> NetworkInterfaces => Addresses.Select(a => IPAddress.Parse(a))
            .Select(a => new ServerNetworkInterface { IPv4 = a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? a.ToString() : null, IPv6 = a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? a.ToString() : null }).ToList();
        public IList<ServerPrivateAddress> PrivateAddresses => Addresses.Select(a => new ServerPrivateAddress { IPAddress = IPAddress.Parse(a), IsEnabled = true }).ToList();
        public string PublicEndPoint => Attribute("PublicEndPoint", string.Empty);
        public IList<Guid> ParentNetworks => Attribute("Networks", string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).DefaultIfEmpty(Guid.Empty).ToList();
        public int WebPort => int.Parse(Attribute("WebPort", "80"));
        public int SecureWebPort => int.Parse(Attribute("SecureWebPort", "443"));
        public Version MajorVersion => new Version(Attribute("Version", "5.6"));
        public Version ExactVersion => new Version(Attribute("Version", "5.6"));

        /// <summary>The certificate (base 64) of the file the server's Certificate attribute names, read as the root's; empty when it names none.</summary>
        public string Certificate => File.Exists(Attribute("Certificate", string.Empty))
            ? Convert.ToBase64String(new System.Security.Cryptography.X509Certificates.X509Certificate2(Attribute("Certificate", string.Empty), string.Empty, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable).RawData)
            : string.Empty;

        /// <summary>The stand-in runs no server process, so no server's information service answers.</summary>
        public Lantedor.Synergis.Common.Interfaces.Services.IServerInformationService GetServerInformationService() => null;

        /// <summary>The roles of the file whose Servers attribute lists this server.</summary>
        public IList<Guid> Roles => Server.FindAll(EntityType.Role).OfType<BORole>().Where(role => role.RoleServers.ContainsKey(EntityGuid)).Select(role => role.EntityGuid).ToList();
    }

    /// <summary>A role of the file: its type (Type), servers (Servers), running state, and the SpecificXml and PrivateXml child elements.</summary>
    public partial class BORole : BOEntity, IBORole
    {
        private readonly Dictionary<string, SecureString> m_privateValues = new Dictionary<string, SecureString>();

        public BORole(DirectoryServer server, Guid id) : base(server, id, EntityType.Role)
        {
        }

        /// <summary>The role's configuration XML (the role element's SpecificXml or first child in the Directory file); empty when it has none.</summary>
        public string SpecificXml { get; set; } = string.Empty;
        /// <summary>The role's whole configuration document; empty when the file gives none.</summary>
        public string XmlInfo { get; set; } = string.Empty;
        /// <summary>The entities the role holds: its children in the file.</summary>
        public List<Guid> NetworkChildren => Children;
        public string PrivateXml { get; set; }
        /// <summary>The role's type, from the file's RoleType (or Type) attribute.</summary>
        public Guid RoleType { get; set; }

        /// <summary>The file's Servers attribute, in failover order; the NetworkBinding attribute (a MAC address) is the first server's.</summary>
        public IDictionary<Guid, ServerInfo> RoleServers => (Attributes.TryGetValue("Servers", out var servers) ? servers : string.Empty)
            .Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select((s, i) => new { Server = Guid.Parse(s), Order = i })
            .ToDictionary(s => s.Server, s => new ServerInfo(s.Order, s.Order == 0 ? Attribute("NetworkBinding") : null));

        public Guid CurrentServer => RoleServers.OrderBy(s => s.Value.Priority).Select(s => s.Key).FirstOrDefault();

        public bool Running => Attributes.TryGetValue("Running", out var running) ? bool.Parse(running) : RunningState == RunningState.Running;

        public bool UserIsPartitionAdmin(Guid userGuid) => false;

        public override void SetRunningState(DateTime time, RunningState state)
        {
            base.SetRunningState(time, state);
            Server.NoteChanged(this);
        }

        public T GetSpecificPrivateXml<T>() where T : class, new()
        {
            if (string.IsNullOrEmpty(PrivateXml))
                return new T();
            using (var reader = new StringReader(PrivateXml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public void UpdateSpecificPrivateXml<T>(Action<T> update) where T : class, new()
        {
            var xml = GetSpecificPrivateXml<T>();
            update(xml);
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, xml);
                PrivateXml = writer.ToString();
            }
            ChangedFlags |= ValidFlags.Config;
            Server.NoteChanged(this);
        }

        public SecureString GetPrivateValue(string key)
        {
            lock (m_privateValues)
                return m_privateValues.TryGetValue(key, out var value) ? value : null;
        }

        public void UpdatePrivateValue(string key, SecureString value)
        {
            lock (m_privateValues)
                m_privateValues[key] = value;
        }
    }
}

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryServer
    {
        private readonly Dictionary<int, QueryAnswers> m_pendingQueries = new Dictionary<int, QueryAnswers>();

        /// <summary>The Directory this process serves, which client connections made with <c>new DirectoryProxy()</c> reach.</summary>
        public static DirectoryServer Running { get; private set; }

        /// <summary>The end point clients name to reach <see cref="Running"/>.</summary>
        public static string RunningEndpoint { get; private set; }

        /// <summary>Makes this Directory the one the process's clients reach at the end point.</summary>
        public void Serve(string endpoint)
        {
            RunningEndpoint = endpoint;
            Running = this;
        }

        internal void Attach(DirectoryProxy proxy)
        {
            lock (m_connections)
                m_connections.Add(proxy);
        }

        /// <summary>Sends the query to every role (ReportQueryRouted, Role empty); the roles answer through <see cref="AnswerQuery"/>.</summary>
        internal QueryAnswers RouteQuery(IReportQuery query, Guid querySource)
        {
            var answers = new QueryAnswers(Math.Max(1, FindAll(EntityType.Role).Count));
            var id = NextQueryId();
            lock (m_pendingQueries)
                m_pendingQueries[id] = answers;
            ReportQueryRouted?.Invoke(this, new ReportQueryRoutedEventArgs(id, Guid.Empty, querySource, query));
            return answers;
        }

        /// <summary>One role's answer to a routed query.</summary>
        public void AnswerQuery(int uniqueId, Guid role, System.Data.DataSet result)
        {
            QueryAnswers answers;
            lock (m_pendingQueries)
                if (!m_pendingQueries.TryGetValue(uniqueId, out answers))
                    return;
            answers.Add(new ReportQueryResultReceivedEventArgs(role, result));
        }

        internal sealed class QueryAnswers
        {
            private readonly int m_expected;
            private readonly List<ReportQueryResultReceivedEventArgs> m_results = new List<ReportQueryResultReceivedEventArgs>();
            private readonly TaskCompletionSource<bool> m_completion = new TaskCompletionSource<bool>();

            public QueryAnswers(int expected)
            {
                m_expected = expected;
            }

            public Task Completion => m_completion.Task;

            public List<ReportQueryResultReceivedEventArgs> Results
            {
                get { lock (m_results) return m_results.ToList(); }
            }

            private int m_finished;

            public void Add(ReportQueryResultReceivedEventArgs result)
            {
                lock (m_results)
                {
                    m_results.Add(result);
                    if (m_results.Count + m_finished >= m_expected)
                        m_completion.TrySetResult(true);
                }
            }

            /// <summary>A role that ends its part of the query without (more) results.</summary>
            public void Finish()
            {
                lock (m_results)
                {
                    m_finished++;
                    if (m_results.Count + m_finished >= m_expected)
                        m_completion.TrySetResult(true);
                }
            }
        }
    }
}
