/*
 * Keeps the connection settings used to build streaming URIs and passes connect and disconnect
 * requests to one StreamCoordinator per context Guid. No public call acts directly: each posts a
 * closure to m_actionPort, whose exclusive receiver runs them one at a time on a dispatcher queue
 * borrowed from MasterDispatcher. Because of this, the coordinator map, the setup requests and the
 * settings are only touched there. Work for a single context is then handed to its coordinator,
 * which serializes it on its own port. Dispose posts to a teardown port whose one-shot handler
 * disposes every coordinator, the buffer pool and the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Lantedor.Concurrency.Tools;
using Lantedor.Diagnostics.Logging;
using Lantedor.Memory;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Security;
using Lantedor.VideoSurveillance.Archiver.AnalogMonitorController;
using Lantedor.VideoSurveillance.Common.Crypto;
using Lantedor.VideoSurveillance.Common.Security;
using Microsoft.Ccr.Core;

namespace Lantedor.Archiver
{
    internal partial class StreamConnectionManager : IDisposable
    {
        private const ThreadPriority DispatcherThreadPriority = ThreadPriority.Normal;

        /// <summary>
        /// Makes Dispose idempotent, so the teardown message is posted and the queue returned at
        /// most once.
        /// </summary>
        private bool m_isDisposed;

        protected Guid AgentId { get; set; }

        protected IBufferPool BufferPool { get; set; }

        protected List<IPEndPoint> LocatorEndPoints { get; set; }

        protected string LocatorCertificate { get; set; }

        protected IPEndPoint LocalEndPoint { get; set; }

        protected string ServerCertificate { get; set; }

        protected bool SecureCommunication { get; set; }

        /// <summary>
        /// Closures posted here run through the exclusive receiver group one at a time, which
        /// guards the dictionaries and connection settings without locks.
        /// </summary>
        private readonly Port<Action> m_actionPort = new Port<Action>();

        private ILogger Logger { get; set; }

        private Guid Network { get; set; }

        public event EventHandler<StartDeviceEventArgs> StartDevice;

        private DispatcherQueue DispatcherQueue { get; }

        private readonly Dictionary<Guid, StreamCoordinator> m_streamCoordinators = new Dictionary<Guid, StreamCoordinator>(FairGuidComparer.Default);
        /// <summary>
        /// One-shot trigger for TearDown; the posted value is ignored.
        /// </summary>
        private readonly Port<object> m_tearDownPort = new Port<object>();
        /// <summary>
        /// Setup requests keyed by context; only action-port closures read or change this map,
        /// which is why DisconnectImpl posts its removal back there.
        /// </summary>
        private readonly Dictionary<Guid, OverlaySetupRequest> m_setupRequests = new Dictionary<Guid, OverlaySetupRequest>(FairGuidComparer.Default);
        private readonly VideoSurveillance.Common.Security.SecurityTokenRequester m_requester;

        public StreamConnectionManager(List<IPEndPoint> locatorEndPoints, bool secure, string locatorCertificate,
                                       Guid network, int localRtspPort, string serverCertificate, Guid agentId,
                                       VideoSurveillance.Common.Security.SecurityTokenRequester requester)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            BufferPool = new SizeConstrainedMemoryBufferPool("StreamConnectionManager", 2048, true);
            DispatcherQueue = MasterDispatcher.GetQueue(DispatcherThreadPriority);
            LocatorEndPoints = locatorEndPoints;

            SecureCommunication = secure;
            LocatorCertificate = locatorCertificate;
            ServerCertificate = serverCertificate;
            Network = network;
            AgentId = agentId;
            m_requester = requester;
            // Encryption-key streams are served on loopback at the local RTSP port; other media go
            // through the locator endpoints, as chosen in BuildUri.
            LocalEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), localRtspPort);

            // The teardown receiver is non-persistent, so TearDown runs once; the interleave runs
            // it only after any running exclusive action ends, and no action runs after it. The
            // persistent exclusive action receiver keeps actions from overlapping.
            Arbiter.Activate(DispatcherQueue, Arbiter.Interleave(new TeardownReceiverGroup(Arbiter.Receive(false, m_tearDownPort, TearDown)), new ExclusiveReceiverGroup(Arbiter.Receive(true, m_actionPort, PostedAction)), new ConcurrentReceiverGroup()));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // Posting instead of calling TearDown keeps teardown on the dispatcher, after
                    // any action already running.
                    m_tearDownPort.Post(null);
                    MasterDispatcher.ReturnQueue(DispatcherThreadPriority, DispatcherQueue);
                }

                m_isDisposed = true;
            }
        }

        public void Connect(Guid encoder, Guid elementary, Guid streamType, Guid filterEncoder, Guid filterUsage, Guid context, IPEndPoint endPoint)
        {
            // The lookup runs on the action port because GetCoordinator may add to the map; the
            // connect work then runs on that coordinator's port, serialized with other work for
            // the same context.
            m_actionPort.Post(() =>
            {
                var coordinator = GetCoordinator(context);

                coordinator.Execute(() => ConnectImpl(coordinator, encoder, elementary, streamType, filterEncoder, filterUsage, context, endPoint));
            });
        }

        public void DisconnectAll()
        {
            m_actionPort.Post(() =>
            {
                // Each coordinator gets Guid.Empty as the stream and its map key as the context;
                // coordinators stay in the map, and a later Connect reuses them because their
                // accessor is recreated on demand.
                foreach (var streamCoordinator in m_streamCoordinators)
                {
                    var coordinator = streamCoordinator.Value;
                    coordinator.Execute(() => DisconnectImpl(coordinator, Guid.Empty, streamCoordinator.Key));
                }
            });
        }

        public void Disconnect(Guid stream, Guid context)
        {
            m_actionPort.Post(() =>
            {
                // GetCoordinator creates a coordinator for an unknown context, so this disconnect
                // still queues a teardown on a freshly created accessor.
                var coordinator = GetCoordinator(context);
                coordinator?.Execute(() => DisconnectImpl(coordinator, stream, context));
            });
        }

        public void UpdateConnectionInfo(List<IPEndPoint> locatorEndPoints, bool secure, string locatorCertificate, string serverCertificate,
                                         Guid network, int localRtspPort)
        {
            // Settings are swapped on the action port so they never change while another action
            // reads them or iterates m_setupRequests.
            m_actionPort.Post(() =>
            {
                LocatorEndPoints = locatorEndPoints;
                Logger.Assert(!string.IsNullOrEmpty(locatorCertificate), "MediaRouter certificate is null");
                LocatorCertificate = locatorCertificate;
                ServerCertificate = serverCertificate;
                SecureCommunication = secure;
                Network = network;
                LocalEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), localRtspPort);
                foreach (OverlaySetupRequest request in m_setupRequests.Values)
                {
                    Uri generatedUri = BuildUri(request.EntityId, request.ElementaryId, request.MediaType);
                    // Expected certificate: the server certificate for encryption-key requests,
                    // the locator certificate for every other media type.
                    string serverCert = request.MediaType == StreamingType.EncryptionKey
                        ? ServerCertificate
                        : LocatorCertificate;

                    // Only requests whose URI or expected certificate differ are rebuilt and
                    // signalled. Every branch below stores a value equal to serverCert, so calling
                    // again with the same settings leaves a request alone unless its URI changes.
                    if (!request.Uri.Equals(generatedUri) || !string.Equals(request.ServerCertificate, serverCert))
                    {
                        // Update uri, server cert, and renewal strategy
                        request.Uri = generatedUri;
                        if (SecureCommunication)
                        {
                            if (request.MediaType == StreamingType.EncryptionKey)
                            {
                                Logger.Assert(!string.IsNullOrEmpty(ServerCertificate), "Server certificate should not be null or empty");
                                // ServerCertificate holds a base64-encoded certificate; a
                                // malformed string makes FromBase64String throw inside this
                                // action.
                                var cert = new X509Certificate2(Convert.FromBase64String(ServerCertificate));
                                if (!cert.HasPrivateKey)
                                {  // If the local encoder certificate is not available on the agent, a local reference should be used instead.
                                    // Looks up a locally stored certificate with the same
                                    // thumbprint; if none is found, the decoded certificate
                                    // without a private key is still given to the renewal
                                    // strategy.
                                    ICertificate localCertificate = new CertificateSource(SecureMemoryAllocator.None).GetCertificateMatchingThumbprint(cert.Thumbprint);
                                    if (localCertificate != null)
                                    {
                                        cert = localCertificate.RealCertificate;
                                    }
                                    else
                                    {
                                        Logger.Warning?.Trace("Unable to find certificate {0} in store", cert.SubjectName);
                                    }
                                }
                                request.ServerCertificate = ServerCertificate;
                                // Encryption-key requests use the server certificate both as
                                // server and as client certificate.
                                request.ClientCertificate = ServerCertificate;
                                request.RenewalStrategy = new LocalRenewalStrategy(request.EntityId, AgentId, cert);
                            }
                            else
                            {
                                request.ServerCertificate = locatorCertificate;
                                // Other secure requests renew per entity through the token
                                // requester given to the constructor.
                                request.RenewalStrategy = new RoleRenewalStrategy(request.EntityId, m_requester);
                            }
                        }
                        else
                        {
                            request.ServerCertificate = serverCert;
                            request.RenewalStrategy = new NoStrategy();
                        }

                        request.InvokeRequestModified();
                    }
                }
            });
        }

        /// <summary>
        /// Handler for m_actionPort; it runs the closure inline on the dispatcher thread, so a
        /// blocking closure holds up every later action.
        /// </summary>
        private static void PostedAction(Action action)
        {
            action();
        }

        /// <summary>
        /// Encryption-key streams point at LocalEndPoint and get a new random cookie on each call;
        /// other types use the locator list, whose first entry gives host and port and whose rest
        /// become OtherEndPoints. For locators A:554 and B:554, the host is A, the port 554 and
        /// OtherEndPoints holds "B:554". An empty locator list makes First throw.
        /// </summary>
        private Uri BuildUri(Guid encoderGuid, Guid elementary, Guid streamType)
        {
            var builder = FusionStreamUriBuilder.Create();
            builder.PathBuilder.CollectionId = encoderGuid;
            builder.PathBuilder.ElementaryId = elementary;
            builder.PathBuilder.MediaType = streamType;

            builder.QueryBuilder.SourceType = StreamSourceType.Camera;

            List<IPEndPoint> endPointsToUse = streamType == StreamingType.EncryptionKey ? LocalEndPoint.ObjectToList() : LocatorEndPoints;
           
            builder.Host = endPointsToUse.First().Address.ToString();
            builder.Port = endPointsToUse.First().Port;

            builder.QueryBuilder.Cookie = streamType == StreamingType.EncryptionKey ? Guid.NewGuid() : Guid.Empty;
            builder.QueryBuilder.ConsumerSubnet = Network;
            builder.QueryBuilder.IsLocal = true;     //The StreamProvider is always local to the Router
            builder.QueryBuilder.OtherEndPoints = endPointsToUse.Skip(1).Select(x => x.ToString()).ToList();


            builder.IsSecure = SecureCommunication;
            return builder.Build().Uri;
        }

        /// <summary>
        /// Runs as a coordinator iterator task: it queues removal of the context's setup request on
        /// the action port, then tears down the accessor and clears it through Stop so the next use
        /// builds a new one. The stream argument is only traced. Exceptions are logged and
        /// swallowed so a failed disconnect does not fault the coordinator's port.
        /// </summary>
        private IEnumerator<ITask> DisconnectImpl(StreamCoordinator streamCoordinator, Guid stream, Guid context)
        {
            try
            {
                Logger.TraceDebug("DisconnectImpl: Stream:{0} Context:{1}", stream, context);
                m_actionPort.Post(() => m_setupRequests.Remove(context));
                streamCoordinator.StreamAccessor.Teardown(false);
                streamCoordinator.Stop();
                Logger.TraceInformation("Disconnect successfully.");
                yield break;
            }
            catch (Exception ex)
            {
                Logger.TraceInformation(ex);
            }
            yield break;
        }

        /// <summary>
        /// Call only from the action port, since it may add to the unsynchronized map; a missing
        /// context gets a new coordinator sharing this manager's queue and buffer pool.
        /// </summary>
        private StreamCoordinator GetCoordinator(Guid context)
        {
            StreamCoordinator streamCoordinator;
            if (!m_streamCoordinators.TryGetValue(context, out streamCoordinator))
            {
                streamCoordinator = new StreamCoordinator(context, DispatcherQueue, BufferPool);
                m_streamCoordinators.Add(context, streamCoordinator);
            }
            return streamCoordinator;
        }

        private void InvokeStartDevice(Guid context, IPEndPoint endPoint)
        {
            StartDevice?.Invoke(this, new StartDeviceEventArgs(context, endPoint));
        }

        /// <summary>
        /// Runs once as the interleave's teardown handler; disposing a coordinator only posts to
        /// its stop port, so accessors are stopped asynchronously on their own interleaves.
        /// </summary>
        private void TearDown(object parameter0)
        {
            Logger.TracePerformance("Stopping");
            foreach (var client in m_streamCoordinators.Values)
            {
                client.Dispose();
            }
            Logger.TracePerformance("Stopped");
            this.BufferPool.Dispose();
            this.Logger.Dispose();
        }
    }
}
