/*
 * Manages sessions with OnSSI Ocularis servers for the units this driver connects, keeping one
 * logged-in server object per service URI that every camera behind that URI shares. Connect logs
 * in on first use, refreshes the server's channel list and passes the matching camera to the base
 * connect flow. Disconnect and failed connects log out and drop any server that no connected unit
 * still uses. Per-URI lock ports serialize login, lookup, ping and logout for one server, while a
 * separate per-URI lock guards keep-alives. Init must run before heartbeats start, because it
 * queues the first 10-second timer tick that drives the recurring keep-alive loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using OnSSIUnitDriver.Communication;
using OnSSIUnitDriver.OnSSIServiceReference;
using UnitDriverBase;
using UnitDriverCommon;

namespace OnSSIUnitDriver
{
    /// <summary>
    /// Also acts as the IOnSSICameraPinger given to each OnSSIUnit, so unit pings come back through
    /// the shared server objects held here.
    /// </summary>
    public class COnSSIUnitDriver : AbstractUnitDriver, IOnSSICameraPinger
    {
        private OnSSIDriverConfiguration m_driverConfig;
        /// <summary>
        /// Logged-in servers keyed by service URI; an entry exists only after a successful login
        /// and is removed again by CheckUnusedServers.
        /// </summary>
        private ConcurrentDictionary<Uri, OnSSIOcularisServer> m_onSSIServers;
        /// <summary>
        /// One lock port per service URI, created on the first Connect for that URI and kept
        /// afterwards; Connect, Ping and CheckUnusedServers take it, so only one of them works on a
        /// given server at a time.
        /// </summary>
        private ConcurrentDictionary<Uri, ILockPort> m_onSSIServerLocks;
        /// <summary>
        /// Separate per-URI locks for keep-alives, so a heartbeat never waits behind a login or
        /// channel refresh that holds the server lock.
        /// </summary>
        private ConcurrentDictionary<Uri, ILockPort> m_onSSIServerHeartbeatLocks;
        private ILockPort m_lockingPortOcularis;
        /// <summary>
        /// Receives the 10-second timer ticks; each tick releases one waiting OnSSIHeartbeat pass.
        /// </summary>
        private Port<DateTime> timerPort = new Port<DateTime>();

        public const string UnitDriverName = "OnSSI";

        public COnSSIUnitDriver()
        {
            m_lockingPortOcularis = CcrLock.BuildLockPort();
            m_onSSIServerHeartbeatLocks = new ConcurrentDictionary<Uri, ILockPort>();
            m_onSSIServerLocks = new ConcurrentDictionary<Uri, ILockPort>();
            m_onSSIServers = new ConcurrentDictionary<Uri, OnSSIOcularisServer>();

            // Both configuration files are read from the driver's assembly folder during
            // construction, so m_driverConfig is filled before any Connect reaches
            // AddOcularisServer.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "OnSSIUnitConfiguration.xml"));
            LoadDriverConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "OnSSIDriverConfiguration.xml"), out m_driverConfig);

            // These ServicePointManager settings apply to the whole process: up to 200 concurrent
            // HTTP connections per endpoint, and idle connections are closed after 2000 ms.
            ServicePointManager.DefaultConnectionLimit = 200;
            ServicePointManager.MaxServicePointIdleTime = 2000;
        }

        public override void Init(IUnitDriverCallbacks comAdapter, DispatcherQueue dispatcherQueue)
        {
            base.Init(comAdapter, dispatcherQueue);

            // Starts the heartbeat loop; the first pass blocks until the timer queued next fires,
            // 10 seconds later.
            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => OnSSIHeartbeat()));

            m_dispatcherQueue.EnqueueTimer(new TimeSpan(0, 0, 10), timerPort);
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 17;
        }

        public override string DriverName => UnitDriverName;

        public override bool DriverCreatesCaps => false;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // optionnal is cast with as, so anything other than an OnSSICamera arrives as null;
            // OnSSIUnit's constructor reads that camera's binding and session token.
            return new OnSSIUnit(connectParams, m_comAdapter, m_dispatcherQueue, optionnal as OnSSICamera, this);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var responseParams = responseMsg.ResponseParams;
            OnSSICamera camera = null;
            var serviceUri = new Uri(connectParams.ServiceUri);

            // Plain HTTP continues only when RefuseUnsecureConnection returns false; HTTPS skips
            // the check.
            if (serviceUri.Scheme != Uri.UriSchemeHttps && RefuseUnsecureConnection(connectParams, responseMsg))
            {
                yield break;
            }

            // TryAdd keeps the first lock created for a URI, so concurrent connects to the same
            // server share one lock port.
            m_onSSIServerLocks.TryAdd(serviceUri, CcrLock.BuildLockPort());
            m_onSSIServerHeartbeatLocks.TryAdd(serviceUri, CcrLock.BuildLockPort());

            m_onSSIServerLocks.TryGetValue(serviceUri, out var ocularisServerLock);

            using (var lck = new CcrLock(ocularisServerLock))
            {
                yield return lck.Lock();

                // Checked under the lock so two units on the same server do not both log in; the
                // first one logs in and the rest reuse its session.
                if (!m_onSSIServers.ContainsKey(serviceUri))
                {
                    yield return new SafeIterativeTask(() => AddOcularisServer(responseMsg, connectParams));
                }

                // Runs even if login failed; GetOnSSICamera then leaves camera null, because the
                // status is not OK or no server was added.
                yield return new SafeIterativeTask(() =>
                    GetOnSSICamera(responseMsg, connectParams, unitGuid, returnedCamera => camera = returnedCamera));
            }

            // A null camera means there is no logged-in server, or no channel with this unit's
            // Guid after the refresh, and it is reported as entity not found.
            if (camera != null)
            {
                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitGuid, UnitDriverName, camera));
                responseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                responseMsg.SetErrorEntityNotFound(unitGuid);
            }

            // Failure cleanup runs only when an exception was recorded, such as a login fault; a
            // plain not-found result leaves servers in place until the next Disconnect.
            if (!responseMsg.IsOk() && responseMsg.Exception != null)
            {
                yield return new SafeIterativeTask(() => HandleConnectException(responseMsg.Exception, responseMsg));
            }
        }

        protected IEnumerator<ITask> HandleConnectException(Exception ex, ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.HandleConnectException(ex, responseMsg));
            // A fresh ResponseMsg is used because CheckUnusedServers resets its message to OK,
            // which would erase the connect error.
            yield return new SafeIterativeTask(() => CheckUnusedServers(new ResponseMsg()));
        }

        public override IEnumerator<ITask> Disconnect(Guid unitGuid, ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.Disconnect(unitGuid, responseMsg));
            // CheckUnusedServers resets responseMsg to OK at its end, so Disconnect reports OK
            // whatever the base disconnect or any logout returned.
            yield return new SafeIterativeTask(() => CheckUnusedServers(responseMsg));
        }

        /// <summary>
        /// Logs out and removes every server where none of the online cameras has a Guid among
        /// m_unitMap's keys. Example: a server listing cameras A and B while only unit C is
        /// connected is logged out; if A is connected, the server stays.
        /// </summary>
        private IEnumerator<ITask> CheckUnusedServers(ResponseMsg responseMsg)
        {
            foreach (var x in m_onSSIServers)
            {
                var ocularisServer = x.Value;
                var serviceUri = new Uri(ocularisServer.ConnectParams.ServiceUri);

                m_onSSIServerLocks.TryGetValue(serviceUri, out var ocularisServerLock);

                using (var lck = new CcrLock(ocularisServerLock))
                {
                    yield return lck.Lock();

                    // Presence is checked again after taking the lock, since another pass may have
                    // removed this URI while this one waited.
                    if (m_onSSIServers.ContainsKey(serviceUri) &&
                        !ocularisServer.OnlineCameras.Any(cam => m_unitMap.Keys.Any(guid => guid == cam.Guid)))
                    {
                        DebugTrace.Warning(UnitDriverName, Guid.Empty, "TryLogout - ", ocularisServer.ConnectParams.ArchiverIPv4, ":", ocularisServer.ConnectParams.ControlPort.ToString(), " - OnlineCamNumber: ", ocularisServer.OnlineCameras.Count.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "");

                        yield return ocularisServer.Client.Logout(responseMsg);

                        DebugTrace.Warning(UnitDriverName, Guid.Empty, "Logout Succeeded - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                            ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "");
                        
                        // Removal and Dispose follow the logout, so a Connect waiting on this lock
                        // finds no server and logs in afresh.
                        m_onSSIServers.TryRemove(serviceUri, out _);
                        ocularisServer.Client.Dispose();
                    }
                }
            }

            responseMsg.ResetToOkStatus();
        }

        private delegate void GetOnSSICameraReturnDelegate(OnSSICamera camera);

        private IEnumerator<ITask> GetOnSSICamera(ResponseMsg responseMsg, ConnectParams connectParams, Guid unitGuid, GetOnSSICameraReturnDelegate getOnSSICameraReturnDelegate)
        {
            var serviceUri = new Uri(connectParams.ServiceUri);

            // Returns nothing, and the caller's camera stays null, when an earlier step failed,
            // the URI has no server, or the session token is empty.
            if (responseMsg.ResponseParams.StatusCode == StatusCode.OK && m_onSSIServers.ContainsKey(serviceUri))
            {
                var server = m_onSSIServers[serviceUri];

                if (!String.IsNullOrEmpty(server.Client.SessionToken))
                {
                    // Refreshes the channel list first when the server reports it as stale, so a
                    // camera added on the server can be found.
                    yield return new SafeIterativeTask(() => RefreshOcularisServer(responseMsg, server));

                    // The delegate is the only way the camera reaches the caller, since this
                    // method is an iterator.
                    getOnSSICameraReturnDelegate?.Invoke(server.GetCamera(unitGuid));
                }
            }
        }

        private IEnumerator<ITask> AddOcularisServer(ResponseMsg responseMsg, ConnectParams connectParams)
        {
            var serviceUri = new Uri(connectParams.ServiceUri);

            // Checked here as well as in Connect, so a direct call still never replaces an
            // existing server.
            if (!m_onSSIServers.ContainsKey(serviceUri))
            {
                var ocularisServer = new OnSSIOcularisServer(connectParams);

                Binding serviceBinding = null;
                // Looks in the OnSSIBindings subfolder; when no binding loads, serviceBinding
                // stays null and the client is still built with it.
                if (OnSSILoadConfigurationHelpers.LoadBinding(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "OnSSIBindings") + System.IO.Path.DirectorySeparatorChar, m_driverConfig, serviceUri, out serviceBinding))
                {
                    ocularisServer.ServiceBinding = serviceBinding;
                }

                ocularisServer.Client = new OnSSIClientAsync(serviceBinding, serviceUri);

                DebugTrace.Warning(UnitDriverName, Guid.Empty, "TryLogin - ", ocularisServer.ConnectParams.ArchiverIPv4, ":", ocularisServer.ConnectParams.ControlPort.ToString());

                yield return ocularisServer.Client.Login(responseMsg, connectParams);

                // Only a successful login puts the server in the map; a failed one is dropped, and
                // the next Connect tries again.
                if (responseMsg.ResponseParams.StatusCode == StatusCode.OK)
                {
                    m_onSSIServers.TryAdd(serviceUri, ocularisServer);

                    DebugTrace.Warning(UnitDriverName, Guid.Empty, "Login Succeeded - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                        ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "We did not receive any sessionID");
                }
                else
                {
                    DebugTrace.Error(UnitDriverName, Guid.Empty, "!!!!!!Login failed - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                        ocularisServer.ConnectParams.ControlPort.ToString(), " - Reason: ", responseMsg.Exception != null ? responseMsg.Exception.Message : responseMsg.ResponseParams.StatusDetails);
                }
            }
        }

        private IEnumerator<ITask> RefreshOcularisServer(ResponseMsg responseMsg, OnSSIOcularisServer ocularisServer)
        {
            if (ocularisServer == null)
            {
                yield break;
            }

            // NeedsRefresh decides when channels are fetched; otherwise the current camera list is
            // used as it is.
            if (ocularisServer.NeedsRefresh())
            {
                List<OnSSICamera> cameras = null;

                DebugTrace.Warning(UnitDriverName, Guid.Empty, "Try GetChannels - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                    ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "");
                
                // The callback converts the returned channels into cameras tied to this server's
                // connect parameters.
                yield return ocularisServer.Client.GetChannelList(responseMsg, channels => cameras = OnSSIHelpers.GetOnSSICameras(channels, ocularisServer.ConnectParams));

                if (responseMsg.ResponseParams.StatusCode == StatusCode.OK)
                {
                    DebugTrace.Warning(UnitDriverName, Guid.Empty, "GetChannels Succeeded - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                        ocularisServer.ConnectParams.ControlPort.ToString(), " - List size: ", cameras.Count.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "");

                    ocularisServer.UpdateCameraList(cameras);
                }
                else
                {
                    DebugTrace.Error(UnitDriverName, Guid.Empty, "!!!!GetChannels Failed - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                        ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "", " - Reason: ", responseMsg.Exception != null ? responseMsg.Exception.Message : responseMsg.ResponseParams.StatusDetails);
                    
                    // A failed fetch empties the camera list, so lookups on this server find no
                    // camera until a later refresh succeeds.
                    ocularisServer.UpdateCameraList(new List<OnSSICamera>());
                }
            }
        }

        /// <summary>
        /// Waits for one timer tick, starts a keep-alive for each server, then queues itself again
        /// with a new 10-second timer, so passes repeat about every 10 seconds.
        /// </summary>
        private IEnumerator<ITask> OnSSIHeartbeat()
        {
            // Receive with false handles a single tick; the loop continues through the re-enqueue
            // below rather than through a persistent receiver.
            yield return Arbiter.Receive(false, timerPort, dateTime => { });

            foreach (var x in m_onSSIServers)
            {
                var server = x.Value;

                if (server != null && server.Client != null)
                {
                    try
                    {
                        // Each keep-alive runs as its own task, so one slow or unreachable server
                        // does not delay the others or the next pass.
                        Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => InternalOnSSIHeartbeat(server)));
                    }
                    catch
                    {
                        // It is acceptable to ignore exceptions here, maybe the server is off and it run into timeout
                    }
                }
            }
 
            // Each pass queues exactly one successor, which keeps a single pass waiting on
            // timerPort.
            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => OnSSIHeartbeat()));

            m_dispatcherQueue.EnqueueTimer(new TimeSpan(0, 0, 10), timerPort);
        }

        private IEnumerator<ITask> InternalOnSSIHeartbeat(OnSSIOcularisServer ocularisServer)
        {
            var serviceUri = new Uri(ocularisServer.ConnectParams.ServiceUri);
            // Looked up by URI; Connect created this lock for every server that got into the map.
            m_onSSIServerHeartbeatLocks.TryGetValue(serviceUri, out var ocularisServerHeartbeatLock);

            var responseMsg = new ResponseMsg();

            using (var lck = new CcrLock(ocularisServerHeartbeatLock))
            {
                yield return lck.Lock();

                // Skips servers that were logged out while this keep-alive waited for the lock.
                if (m_onSSIServers.ContainsKey(serviceUri))
                {
                    DebugTrace.Warning(UnitDriverName, Guid.Empty, "Heartbeat - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                        ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "");

                    yield return ocularisServer.Client.KeepAlive(responseMsg);
                }
            }

            // Failures are only traced; the server stays in the map, and the next heartbeat tries
            // again.
            if (responseMsg.ResponseParams.StatusCode != StatusCode.OK)
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "!!!!Heartbeat Failed - ", ocularisServer.ConnectParams.ArchiverIPv4, ":",
                    ocularisServer.ConnectParams.ControlPort.ToString(), " - SessionID: ", (ocularisServer.Client != null) ? ocularisServer.Client.SessionToken : "", " - Reason: ", responseMsg.Exception != null ? responseMsg.Exception.Message : responseMsg.ResponseParams.StatusDetails);
            }
        }

        /// <summary>
        /// Fetches the camera again under the server lock, refreshing the channel list if needed,
        /// and reports true only when the camera is still listed and the status is OK. Example:
        /// after its server was logged out, cam stays null and the delegate gets false.
        /// </summary>
        public IEnumerator<ITask> Ping(ResponseMsg responseMsg, OnSSICamera camera, GetPingResponseDelegate returnDelegate)
        {
            OnSSICamera cam = null;

            var serviceUri = new Uri(camera.ConnectParams.ServiceUri);

            m_onSSIServerLocks.TryGetValue(serviceUri, out var ocularisServerLock);

            using (var lck = new CcrLock(ocularisServerLock))
            {
                yield return lck.Lock();

                yield return new SafeIterativeTask(() =>
                    GetOnSSICamera(responseMsg, camera.ConnectParams, camera.Guid, returnedCamera => cam = returnedCamera));
            }

            if (cam == null || responseMsg.ResponseParams.StatusCode != StatusCode.OK)
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "!!!!Ping failed - ", camera.ConnectParams.ArchiverIPv4, ":",
                    camera.ConnectParams.ControlPort.ToString(), " - SessionID: ", camera.SessionToken, " - Reason");
            }

            returnDelegate.Invoke(cam != null && responseMsg.ResponseParams.StatusCode == StatusCode.OK);
        }
    }
}
