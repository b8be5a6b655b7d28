using Microsoft.Ccr.Core;
using ZenlaTec;
using ZenlaTec.Http;
using ZenlaTec.PelcoServiceReferencesSarix;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using ZenlaTec.DranetiaServiceReferencesSarix; using DranetiaServicesSarix.DranetiaServiceReferencesSarix;
using PelcoVMSUnitDriver;
using PelcoVMSUnitDriver.Discovery;
using PelcoVMSUnitDriver.PortForwarding;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml.Serialization;
using UnitDriverBase;
using UnitDriverCommon;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// Pelco VMS Unit Driver.
    /// </summary>
    public class CPelcoVMSUnitDriver : AbstractUnitDriver, IPelcoCameraPinger
    {
        /// <summary>
        /// Pelco VMS name identifier
        /// </summary>
        public const string UnitDriverName = "PelcoVMS";

        /// <summary>
        /// Pelco VMS driver configuration.
        /// </summary>
        private PelcoVMSDriverConfiguration m_driverConfig;

        #region helper variables

        /// <summary>
        /// Dictionary of added servers.
        /// Tha key is the XAddr ex: http://10.10.10.12
        /// The Value should be filled with the <see cref="PelcoVMSServer"/>
        /// this class keeps track of the login and camera eservices
        /// </summary>
        private ConcurrentDictionary<Uri, PelcoVMSServer> m_pelcoVMSServers;

        /// <summary>
        /// Page retriever.
        /// </summary>
        private readonly PelcoHttpPageRetriever m_retriever;

        /// <summary>
        /// Serializer used to deserialize the Device.xml files.
        /// </summary>
        private readonly XmlSerializer serializer;

        /// <summary>
        /// A thread safe output port (CCR struct) used to keep only ONE
        /// login / cameraList operation per server.
        /// </summary>
        /// <remarks>
        /// This port is required because each unit (camera) connect is performed by a different thread
        /// these ports will be controlled inside the operation in an atomic operation.
        /// </remarks>
        private ConcurrentDictionary<Uri, ILockPort> m_pelcoVMSServerLocks;

        /// <summary>
        /// Controls the port map.
        /// </summary>
        private PortMap m_forwardedPortMaps;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CPelcoVMSUnitDriver()
        {
            m_retriever = new PelcoHttpPageRetriever();
            // A single serializer is built once and reused for every device XML file.
            serializer = new XmlSerializer(typeof(PelcoVMSDiscoveryResponse));

            m_pelcoVMSServerLocks = new ConcurrentDictionary<Uri, ILockPort>();
            m_pelcoVMSServers = new ConcurrentDictionary<Uri, PelcoVMSServer>();
            // find and load the configuration file
            LoadUnitsConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "PelcoVMSUnitConfiguration.xml"));

            // load the driver configuration 
            LoadDriverConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "PelcoVMSDriverConfiguration.xml"), out m_driverConfig);

            // Load the port map configuration        
            PelcoLoadConfigurationHelpers.LoadPortMap(Path.Combine(GetSpecificDriverAssemblyPath(), "PelcoVMSPortMap.xml"), out m_forwardedPortMaps);
            // An empty map keeps GetServer usable when the port map file is missing or could not
            // be loaded.
            if (m_forwardedPortMaps == null)
            {
                m_forwardedPortMaps = new PortMap();
            }            

            // set the parameters needed for large camera list.
            ServicePointManager.DefaultConnectionLimit = 200;
            // The idle time is in milliseconds, so idle connections are closed after 2 seconds.
            ServicePointManager.MaxServicePointIdleTime = 2000;
            // Only TLS 1.2 is allowed for HTTPS, and this replaces the process default.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Get the specific Driver Assembly path.
        /// </summary>
        /// <returns></returns>
        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        /// <summary>
        /// Get the specific driver guidDisambiguator.
        /// This is used for UnitGuid.
        /// </summary>
        /// <returns>The disambiguator.</returns>
        protected override uint GetDriverGuidDisambiguator()
        {
            // The character code of '<' is used as the disambiguator. It must stay the same for
            // generated unit GUIDs to stay stable.
            return (uint)'<';
        }

        /// <summary>
        /// The Driver name.
        /// </summary>
        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        /// <summary>
        /// No caps are created by Pelco VMS driver
        /// </summary>
        public override bool DriverCreatesCaps
        {
            get { return false; }
        }

        /// <summary>
        /// Create a new <see cref="PelcoVMSCamera"/> this method is 
        /// called by <see cref="AbstractUnitDriver.ProcessConnectResponse(Guid, ConnectParams, ResponseMsg, Guid, string, object)"/> 
        /// when the connection has been initialized.
        /// </summary>
        /// <param name="connectParams">Parameters for the camera creation.</param>
        /// <param name="optionnal">Any optionnal data.</param>
        /// <returns>The new <see cref="PelcoVMSCamera"/>.</returns>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The cast gives null when the optional data is not a PelcoVMSCamera.
            return new PelcoVMSUnit(connectParams, m_comAdapter, m_dispatcherQueue, optionnal as PelcoVMSCamera, this);
        }

        /// <summary>
        /// Connect to the specified camera.
        /// </summary>
        /// <param name="unitGuid">The device Guid.</param>
        /// <param name="connectParams">The connection parameters.</param>
        /// <param name="responseMsg">The response Message struct to reply to on success or failure.</param>
        /// <returns>An enumerator for the asyn operation.</returns>
        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // The service URI can carry extra data after a '|'. Only the part before it is kept,
            // so the lock and server maps are keyed by the plain address.
            String[] splitStr = connectParams.ServiceUri.Split('|');
            if (splitStr.Length >= 2) { connectParams.ServiceUri = splitStr[0]; }
            var pelcoConnectParams = new PelcoConnectParams(connectParams);
            var responseParams = responseMsg.ResponseParams;
            PelcoVMSCamera camera = null;
            // This base URI is the key for both m_pelcoVMSServerLocks and m_pelcoVMSServers. Every
            // camera on the same server must reduce to the same value, or it would get its own
            // lock and its own login.
            Uri serviceUri = PelcoVMSHelpers.GetServiceBaseUri(new Uri(connectParams.ServiceUri));

            // A plain http address stops the connect here only when RefuseUnsecureConnection says
            // so. Otherwise it goes on without SSL.
            if (serviceUri.Scheme != Uri.UriSchemeHttps && RefuseUnsecureConnection(connectParams, responseMsg)) { yield break; }

            // TryAdd keeps whichever lock port got in first, and the port built by a losing thread
            // is dropped. The lookup below then gives every thread the same port for this server.
            m_pelcoVMSServerLocks.TryAdd(serviceUri, CcrLock.BuildLockPort());

            ILockPort lockPort;
            m_pelcoVMSServerLocks.TryGetValue(serviceUri, out lockPort);

            DebugTrace.Info(UnitDriverName, unitGuid, "Connecting camera ", unitGuid.ToString(), " on server: ", serviceUri.ToString());

            using (CcrLock @lock = new CcrLock(lockPort))
            {
                // Holding this lock makes login and camera-list refresh run once per server at a
                // time. Cameras connecting in parallel on the same server wait here.
                yield return @lock.Lock();

                if (!m_pelcoVMSServers.ContainsKey(serviceUri))
                {
                    DebugTrace.Info(UnitDriverName, Guid.Empty, "Server does not exist.. connecting to server: ", serviceUri.ToString());
                    // A failed add leaves no entry in m_pelcoVMSServers. GetPelcoCamera then
                    // returns nothing, and the connect ends as entity not found.
                    yield return new SafeIterativeTask(() => AddPelcoVMSServer(pelcoConnectParams, responseMsg));

                    // Clear just in case any Add step failed
                    responseMsg.ResetToOkStatus();
                }

                // The refresh runs inside the lock so that two cameras never page the same
                // server's device list at the same time.
                yield return new SafeIterativeTask(() => GetPelcoCamera(responseMsg, pelcoConnectParams, unitGuid, (returnedCamera) => camera = returnedCamera ));
            }

            // This fails both when the camera is null and when it has no VideoOutput service. The
            // branches below tell the two cases apart.
            if (ValidateCamera(camera))
            {
                yield return new SafeIterativeTask(() => base.ProcessConnectResponse(unitGuid, pelcoConnectParams, responseMsg, unitGuid, "Pelco VMS", camera));
                DebugTrace.Info(UnitDriverName, unitGuid, "Camera connected. Guid: ", unitGuid.ToString(), " Uuid: ", camera.Uuid, " Server: ", serviceUri.ToString());
                responseParams.StatusCode = StatusCode.OK;
            }
            else if (camera == null)
            {
                DebugTrace.Error(UnitDriverName, unitGuid, "Camera connection failed. Could not find camera in device list. Guid: ", unitGuid.ToString(), " Uuid: ", " Server: ", serviceUri.ToString());
                responseMsg.SetErrorEntityNotFound(unitGuid);
            }
            else
            {
                DebugTrace.Error(UnitDriverName, unitGuid, "Camera connection failed. VideoOutput service is not present. Guid: ", unitGuid.ToString(), " Uuid: ", camera.Uuid, " Server: ", serviceUri.ToString());
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, String.Format("Pelco VMS Camera ({0}) is not valid.", camera.Uuid));
            }

            // The exception path runs only when an exception was recorded. A plain not-found or
            // invalid-camera error skips the server cleanup.
            if(!responseMsg.IsOk() && responseMsg.Exception != null)
            {
                if(camera != null)
                {
                    DebugTrace.Error(UnitDriverName, unitGuid, "Camera connection failed. Guid: ", unitGuid.ToString(), " Uuid: ", camera.Uuid, " Server: ", serviceUri.ToString()
                                                             , " Exception: ",    responseMsg.Exception.Message
                                                             , " InnerException: ", responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception." );
                }
                else
                {
                    DebugTrace.Error(UnitDriverName, unitGuid, "Camera connection failed. Guid: ", unitGuid.ToString(), " Server: ", serviceUri.ToString()
                                                             , " Exception: ", responseMsg.Exception.Message
                                                             , " InnerException: ", responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception.");
                }

                // This also logs out of and removes servers that no longer have connected cameras,
                // so a failed first connect does not leave a session open.
                yield return new SafeIterativeTask(() => HandleConnectException(responseMsg.Exception, responseMsg));
            }
        }

        /// <summary>
        /// Handle any exceptions thrown in the connected process
        /// and removes the servers that are no longer used.
        /// </summary>
        /// <param name="ex">The exception to parse.</param>
        /// <param name="responseMsg">(Optional) the response message.</param>
        protected IEnumerator<ITask> HandleConnectException(Exception ex, ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.HandleConnectException(ex, responseMsg));
            yield return new SafeIterativeTask(() => CheckUnusedServers(new ResponseMsg()));
        }

        /// <summary>
        /// Disconnect the Unit
        /// </summary>
        /// <param name="unitGuid">The device Guid.</param>
        /// <param name="responseMsg">The response Message struct to reply to on success or failure.</param>
        /// <returns>An enumerator for the asyn operation.</returns>
        public override IEnumerator<ITask> Disconnect(Guid unitGuid, ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.Disconnect(unitGuid, responseMsg));
            yield return new SafeIterativeTask(() => CheckUnusedServers(responseMsg));
        }

        /// <summary>
        /// Logs out of and drops every server whose online cameras are all absent from m_unitMap. A
        /// server with an empty camera list is removed as well. Errors never reach the caller.
        /// </summary>
        private IEnumerator<ITask> CheckUnusedServers(ResponseMsg responseMsg)
        {
            // Try to see if any servers should be removed.
            foreach (var serverPair in m_pelcoVMSServers)
            {
                PelcoVMSServer pelcoVMSServer = serverPair.Value;
                Uri serviceUri = new Uri(pelcoVMSServer.ConnectParams.ServiceUri);

                ILockPort lockPort;
                // The key comes from the server's stored ServiceUri, which is the same base URI
                // used when the lock was added in Connect.
                m_pelcoVMSServerLocks.TryGetValue(serviceUri, out lockPort);

                using (CcrLock @lock = new CcrLock(lockPort))
                {
                    yield return @lock.Lock();

                    // The key is checked again after the lock is taken, because another thread may
                    // already have removed and logged out of this server.
                    if (m_pelcoVMSServers.ContainsKey(serviceUri)
                    && !pelcoVMSServer.OnlineCameras.Any(cam => m_unitMap.Keys.Any(guid => guid == cam.Guid)))
                    {
                        DebugTrace.Info(UnitDriverName, Guid.Empty, "Removing server. All related cameras are disconnected. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);

                        DebugTrace.Info(UnitDriverName, Guid.Empty, "Logout. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
                        yield return new SafeIterativeTask(() => Logout(responseMsg, pelcoVMSServer));

                        if (!responseMsg.IsOk())
                        {
                            DebugTrace.Warning(UnitDriverName, Guid.Empty, "Logout failed. Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", responseMsg.ResponseParams.StatusDetails
                                                                         , " Exception: ", responseMsg.Exception != null ? responseMsg.Exception.Message : "There is no exception"
                                                                         , " InnerException: ", responseMsg.Exception != null && responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception.");
                            // Keep going. A logout error is not a blocker.
                            responseMsg.ResetToOkStatus();
                        }

                        // The server is removed even when logout failed. Its lock port stays in
                        // m_pelcoVMSServerLocks and is reused if the server is added again.
                        m_pelcoVMSServers.TryRemove(serviceUri, out pelcoVMSServer);
                    }
                }
            }

            // Make sure failures to remove servers are not reported
            responseMsg.ResetToOkStatus();
        }

        /// <summary>
        /// Gets the desired Pelco camera. It will refresh the camera list of the 
        /// Pelco server if needed and return the camera through <paramref name="getPelcoCameraReturnDelegate"/>.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="connectParams"></param>
        /// <param name="unitGuid"></param>
        /// <param name="getPelcoCameraReturnDelegate"></param>
        /// <returns></returns>
        private IEnumerator<ITask> GetPelcoCamera(ResponseMsg responseMsg, ConnectParams connectParams, Guid unitGuid, GetPelcoCameraReturnDelegate getPelcoCameraReturnDelegate)
        {
            // When the server is not in the map, the delegate is never called and the caller's
            // camera stays null.
            Uri serviceUri = new Uri(connectParams.ServiceUri);
            if (m_pelcoVMSServers.ContainsKey(serviceUri))
            {
                PelcoVMSServer server = m_pelcoVMSServers[serviceUri];
                yield return new SafeIterativeTask(() => RefreshPelcoVMSServer(responseMsg, server));
                // The camera is looked up only after the refresh, so a camera added on the server
                // since the last list can be found.
                getPelcoCameraReturnDelegate?.Invoke(server.GetCamera(unitGuid));
            }
        }

        /// <summary>
        /// Add a new Pelco VMS server. The server should be logged in.
        /// </summary>
        /// <param name="connectParams"></param>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        /// <remarks>No lock is performed here. this method sould be used inside any method where a lock has been performend.</remarks>
        private IEnumerator<ITask> AddPelcoVMSServer(PelcoConnectParams connectParams, ResponseMsg responseMsg)
        {
            // The caller must already hold this server's lock. The check below only skips the work
            // when the server was added in the meantime.
            Uri serviceUri = new Uri(connectParams.ServiceUri);
            // Make sure there is no other thread already. trying to add this server using locks
            // may impose extra delays in adding servers
            if (!m_pelcoVMSServers.ContainsKey(serviceUri))
            {
                PortMapServer portMapServer;
                // When no mapping exists, portMapServer is passed on as it comes back from
                // GetServer, and the ports reported by the server are used.
                if(!m_forwardedPortMaps.GetServer(serviceUri, out portMapServer))
                {
                    DebugTrace.Warning(UnitDriverName, Guid.Empty, "Could not find forwarded ports for server: ", serviceUri.ToString(), " ports will be used as reported by Pelco VMS.");
                }

                // Create the server.
                PelcoVMSServer pelcoVMSServer = new PelcoVMSServer(connectParams, portMapServer);

                // load the bindings and client certificate if they are available
                // ideally the configuration for each server should be loaded from a directory
                // when need for flag is required for test.
                Binding binding = null;

                // The binding is replaced only when one was loaded for this server. Otherwise the
                // server keeps its default.
                if(PelcoLoadConfigurationHelpers.LoadBinding(Path.Combine(GetSpecificDriverAssemblyPath(), "PelcoVMSBindings") + Path.DirectorySeparatorChar, m_driverConfig, serviceUri, UnitDriverName, out binding))
                {
                    pelcoVMSServer.ServiceBinding = binding;
                }

                // Check if we need ssl.
                pelcoVMSServer.ConnectParams.UseSSL = String.Equals(serviceUri.Scheme, "https", StringComparison.InvariantCultureIgnoreCase);

                if(pelcoVMSServer.ConnectParams.UseSSL)
                {
                    // Load client certificate for secure connections.
                    string clientCertificatePath = Path.Combine(GetSpecificDriverAssemblyPath(), "PelcoVMSClientCertificates") + Path.DirectorySeparatorChar;
                    DebugTrace.Info(UnitDriverName, Guid.Empty, "Loading client certificate from ", clientCertificatePath);
                    
                    var cert = PelcoLoadConfigurationHelpers.LoadClientCertificate(clientCertificatePath, serviceUri, connectParams.Password, UnitDriverName);
                    // Without a client certificate the method stops before login. The server is
                    // not added, and no error is set here.
                    if(cert != null)
                    {
                        pelcoVMSServer.ConnectParams.ClientCertificate = cert;
                    }
                    else
                    {
                        DebugTrace.Error(UnitDriverName, Guid.Empty, "There was an error when loading the client certificate. Aborting connection.");
                        yield break;
                    }
                }
           
                // login to the server
                int loginId = 0;

                DebugTrace.Info(UnitDriverName, Guid.Empty, "login. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
                // loginId is written by the delegate. It stays 0 when the call returned no result.
                yield return new SafeIterativeTask(() => Login(responseMsg, pelcoVMSServer, (loginIdLambda) => loginId = loginIdLambda));

                if (responseMsg.IsOk())
                {
                    // If the login is successful. Save the login Id.
                    pelcoVMSServer.ConnectParams.LoginId = loginId;
                }
                else
                {
                    DebugTrace.Error(UnitDriverName, Guid.Empty, "Login failed. Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", responseMsg.ResponseParams.StatusDetails
                                                               , " Exception: ", responseMsg.Exception != null ? responseMsg.Exception.Message : "There is no exception"
                                                               , " InnerException: ", responseMsg.Exception != null && responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception.");
                    yield break;
                }

                // The server is stored only after a successful login, so a later connect retries
                // the whole add after a failure.
                m_pelcoVMSServers.TryAdd(serviceUri, pelcoVMSServer);
                DebugTrace.Info(UnitDriverName, Guid.Empty, "Server added. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
            }
        }


        /// <summary>
        /// Get a new camera list if the expiration time has passed
        /// </summary>
        /// <param name="pelcoVMSServer"></param>
        /// <returns></returns>
        private IEnumerator<ITask> RefreshPelcoVMSServer(ResponseMsg responseMsg, PelcoVMSServer pelcoVMSServer)
        {
            // A null server is skipped silently, and so is a server whose list has not yet
            // expired.
            if (pelcoVMSServer != null)
            {
                if (pelcoVMSServer.NeedsRefresh())
                {
                    DebugTrace.Info(UnitDriverName, Guid.Empty, "Refresh camera list. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);

                    // Page 0 means the first request (GetDevices). Any other value is the page to
                    // ask for next with GetPage under previousPageId. The loop ends when page
                    // drops back to 0.
                    int page = 0;
                    string previousPageId = string.Empty;
                    List<Uri> deviceXmlUris = new List<Uri>();
                    List<Guid> cameraGuids = new List<Guid>();

                    do
                    {
                        // Get devices
                        using (var deviceRegistryPortTypeClient = new DeviceRegistryPortTypeClientCcr(m_dispatcherQueue, new Uri(pelcoVMSServer.ConnectParams.ServiceUri + "/control/DeviceRegistry-1"), pelcoVMSServer.ServiceBinding, pelcoVMSServer.ConnectParams))
                        {
                            if (page == 0)
                            {
                                // just to keep track of the response.
                                GetDevicesResponse getDevicesResponse = null;

                                // Get the first Pelco VMS server camera list.
                                UpnpDvcQuery query = new UpnpDvcQuery();
                                query.queryFlags = 23;
                                query.queryFlagsSpecified = true;
                                query.upnpStates = new UpnpStates[] { new UpnpStates { upnpStateSpecified = true, upnpState = 2 }, };
                                query.dvcTypeQueryStrs = new DvcTypeQueryStrs()
                                {
                                    item = new DvcTypeItem()
                                    {
                                        str = "urn:schemas-pelco-com:device:Camera:1"
                                    }
                                };

                                DebugTrace.Info(UnitDriverName, Guid.Empty, "Get camera list (GetDevices). Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
                                // A null result leaves getDevicesResponse null. A fault is
                                // recorded in responseMsg, which ends the loop at the while
                                // condition.
                                yield return deviceRegistryPortTypeClient.GetDevicesCcr(new GetDevicesRequest(query, "")).Choice((result) =>
                                    {
                                        if (result != null)
                                        {
                                            getDevicesResponse = result;
                                        }
                                    }, (exception) =>
                                    {
                                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                    });

                                if (getDevicesResponse == null || getDevicesResponse.page == null)
                                {
                                    if (responseMsg.IsOk())
                                    {
                                        // The error is set here when the call returned nothing
                                        // without a fault, so the loop condition sees the failure
                                        // and stops.
                                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Get camera list (GetDevices) failed");
                                    }
                                    // In a do-while, continue goes straight to the condition. With
                                    // responseMsg now failed, the loop exits there.
                                    continue; // We are going to check the response Message on the while statement.
                                }

                                // Process the inital list.
                                Page devicesPage = getDevicesResponse.page;
                                getDevicesResponse = null; // The reference will be null, we don't need it anymore.                                

                                if (devicesPage != null)
                                {
                                    if (!PelcoVMSHelpers.GetDevicesInfo(devicesPage.item, new Uri(pelcoVMSServer.ConnectParams.ServiceUri), pelcoVMSServer.ForwardedPorts, ref deviceXmlUris, ref cameraGuids))
                                    {
                                        DebugTrace.Error(UnitDriverName, Guid.Empty, "Parse camera list failed: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: GetDevices response was not complete.");
                                        // A page that parsed only in part is accepted as long as
                                        // something was collected. Only a result with no URIs and
                                        // no GUIDs aborts the refresh.
                                        if (!deviceXmlUris.Any() && !cameraGuids.Any())
                                        {
                                            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not parse GetDevices response.");
                                            yield break;
                                        }
                                    }

                                    // Get the next page number the last response
                                    if (devicesPage.pageResp != null && int.TryParse(devicesPage.pageResp.next, out page))
                                    {
                                        // Save the query id to get the next pages.
                                        previousPageId = devicesPage.pageResp.queryId;
                                    }
                                    else
                                    {
                                        // Last page reached or page could not be parsed.
                                    }
                                }
                            }
                            else
                            {
                                GetPageResponse getPagesResponse = null;

                                DebugTrace.Info(UnitDriverName, Guid.Empty, "Get next camera list page (GetPages). Page: ", page.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
                                PageReq pageReq = new PageReq()
                                {
                                    queryId = previousPageId,
                                    next = page.ToString()
                                };

                                // Each page opens a new client. The queryId from the previous page
                                // ties this request to the same query.
                                yield return deviceRegistryPortTypeClient.GetPageCcr(new GetPageRequest(pageReq)).Choice((result) =>
                                {
                                    if (result != null)
                                    {
                                        getPagesResponse = result;
                                    }
                                }, (exception) =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                });

                                if (getPagesResponse == null || getPagesResponse.page == null)
                                {
                                    DebugTrace.Error(UnitDriverName, Guid.Empty, "Get camera list (GetPage) failed. Could only get the first ", page.ToString(), " cameras. Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", responseMsg.ResponseParams.StatusDetails
                                                                              , " Exception: ", responseMsg.Exception != null ? responseMsg.Exception.Message : "There is no exception"
                                                                              , " InnerException: ", responseMsg.Exception != null && responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception.");
                                    // The error is cleared on purpose, so a failed later page
                                    // keeps the cameras already gathered and the refresh still
                                    // counts as a success.
                                    responseMsg.ResetToOkStatus();
                                    // Stop paging and keep the cameras received so far.
                                    break;
                                }

                                // Process the next page list.
                                Page nextPage = getPagesResponse.page;
                                getPagesResponse = null; // Release the reference.

                                // A page here cannot be null, since the check above returns
                                // earlier when it is.
                                if (!PelcoVMSHelpers.GetDevicesInfo(nextPage.item, new Uri(pelcoVMSServer.ConnectParams.ServiceUri), pelcoVMSServer.ForwardedPorts, ref deviceXmlUris, ref cameraGuids))
                                {
                                    DebugTrace.Error(UnitDriverName, Guid.Empty, "Parse camera list failed: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: GetDevices response was not complete.");
                                    if (!deviceXmlUris.Any() && !cameraGuids.Any())
                                    {
                                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not parse GetDevices response.");
                                        yield break;
                                    }
                                }

                                // Get the next page number the last response
                                if (nextPage.pageResp != null && int.TryParse(nextPage.pageResp.next, out page))
                                {
                                    // Save the query id to get the next pages.
                                    previousPageId = nextPage.pageResp.queryId;
                                }
                                else
                                {
                                    // Last page reached or page could not be parsed.
                                    break;
                                }
                            }
                        }

                    } while (responseMsg.IsOk() && page != 0);

                    // Only a failure on the first page or a parse abort gets here. The server
                    // keeps its old camera list.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(UnitDriverName, Guid.Empty, "Get camera list (GetDevices) failed. Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", responseMsg.ResponseParams.StatusDetails
                                                                   , " Exception: ", responseMsg.Exception != null ? responseMsg.Exception.Message : "There is no exception"
                                                                   , " InnerException: ", responseMsg.Exception != null && responseMsg.Exception.InnerException != null ? responseMsg.Exception.InnerException.Message : "There is no inner exception.");
                        yield break;
                    }

                    StringBuilder sb = new StringBuilder("\r\nUsed device xml: ");

                    foreach(var deviceXmlUri in deviceXmlUris)
                    {
                        sb.AppendLine(deviceXmlUri.ToString());
                    }

                    DebugTrace.Info(UnitDriverName, Guid.Empty, "Parse camera list succeeded. Online cameras: ", cameraGuids.Count.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri, sb.ToString());

                    // The device XML files are fetched again only when the set of online GUIDs has
                    // changed. For example, 10 known cameras and 10 listed, with one GUID swapped,
                    // still counts as changed because the old GUID is missing.
                    if (cameraGuids.Count != pelcoVMSServer.OnlineCameras.Count || pelcoVMSServer.OnlineCameras.Any(cam => !cameraGuids.Contains(cam.Guid)))
                    {
                        DebugTrace.Info(UnitDriverName, Guid.Empty, "Update camera data. Server: ", pelcoVMSServer.ConnectParams.ServiceUri);

                        List<PelcoVMSCamera> cameras = new List<PelcoVMSCamera>();

                        // Get the camera service uris for each camera.
                        foreach (var deviceXmlUri in deviceXmlUris)
                        {
                            DebugTrace.Info(UnitDriverName, Guid.Empty, "Get service list. DeviceXml: ", deviceXmlUri.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri);

                            // Create a new http response. that is not part of the unit driver
                            PelcoHttpResponseMsg internalResponseMsg = new PelcoHttpResponseMsg();
                            // Each lambda captures its own device XML URI through this local copy.
                            Uri deviceXmlUriClosure = deviceXmlUri;

                            // We want to isolate the error, so we are creating using an internal responseMsg         
                            responseMsg.ResetToOkStatus();
                            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg, (out RequestMsg msg) =>
                            {
                                PelcoConnectParams connectParams = new PelcoConnectParams();
                                connectParams.IPv4 = deviceXmlUriClosure.DnsSafeHost;
                                connectParams.ControlPort = (uint)deviceXmlUriClosure.Port;
                                connectParams.UserName = pelcoVMSServer.ConnectParams.UserName;
                                connectParams.Password = pelcoVMSServer.ConnectParams.Password;
                                connectParams.ClientCertificate = pelcoVMSServer.ConnectParams.ClientCertificate;
                                msg = new PelcoHttpRequestMsg(connectParams, deviceXmlUriClosure.PathAndQuery, deviceXmlUriClosure.Scheme);
                            }));

                            // Check the result of the internal response msg.
                            if (!responseMsg.IsOk())
                            {
                                DebugTrace.Error(UnitDriverName, Guid.Empty, "Get service list failed. DeviceXml: ", deviceXmlUri.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", responseMsg.ResponseParams.StatusDetails);
                                continue;
                            }

                            // Process the device xml.
                            using (StringReader xmlReader = new StringReader(internalResponseMsg.Response))
                            {
                                try
                                {
                                    PelcoVMSDiscoveryResponse deserializedResponse = serializer.Deserialize(xmlReader) as PelcoVMSDiscoveryResponse;
                                    if (deserializedResponse != null)
                                    {
                                        List<PelcoVMSCamera> localCameras = deserializedResponse.GetPelcoVMSCameras(pelcoVMSServer.ConnectParams, PelcoVMSHelpers.GetServiceBaseUri(deviceXmlUri), pelcoVMSServer.ForwardedPorts);

                                        // Cameras found in the file but missing from the online
                                        // GUID list are dropped. They show up in the log only as
                                        // offline.
                                        var onlineCameras = localCameras.Where(cam => cameraGuids.Contains(cam.Guid)).ToList();

                                        cameras.AddRange(onlineCameras);

                                        DebugTrace.Info(UnitDriverName, Guid.Empty, "Get service list Succeeded. Online: ", onlineCameras.Count().ToString(),
                                                                                                                   " Offline: ", (localCameras.Count() - onlineCameras.Count()).ToString(),
                                                                                                                   " DeviceXml: ", deviceXmlUri.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri);
                                    }
                                    else
                                    {
                                        // The error is recorded, but the loop goes on, and the
                                        // cameras read from the other files are still stored
                                        // below.
                                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Error reading Device.xml");
                                        DebugTrace.Error(UnitDriverName, Guid.Empty, "Get service list failed. DeviceXml: ", deviceXmlUri.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: Could not parse Device.xml");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Error reading device.xml");
                                    DebugTrace.Error(UnitDriverName, Guid.Empty, "Get service list failed. DeviceXml: ", deviceXmlUri.ToString(), " Server: ", pelcoVMSServer.ConnectParams.ServiceUri, " Error: ", ex.Message);
                                }
                            }
                        }

                        // The list built here replaces the server's cameras, even when some device
                        // files failed.
                        pelcoVMSServer.UpdateCameraList(cameras);
                    }
                    else
                    {
                        // Nothing changed, so the list is only marked as current. That avoids
                        // fetching every device XML again.
                        pelcoVMSServer.CameraListUpdated();
                    }
                }
            }
        }

        /// <summary>
        /// Login to the specidied Pelco Server.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="pelcoVMSServer"></param>
        /// <returns></returns>
        private IEnumerator<ITask> Login(ResponseMsg responseMsg, PelcoVMSServer pelcoVMSServer, LoginDelegate returnDelegate)
        {
            // Without the delegate the login id could not be returned, so the call is refused
            // before any request is sent.
            if (returnDelegate == null)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Login error: Return delegate was null");
                yield break;
            }

            int loginId = 0;

            Uri serviceUri = new Uri(pelcoVMSServer.ConnectParams.ServiceUri + "/control/UserAndRole-1");
            using (var userAndRoleClient = new UserAndRolePortTypeClientCcr(m_dispatcherQueue, serviceUri, pelcoVMSServer.ServiceBinding, pelcoVMSServer.ConnectParams))
            {
                User user = new User()
                {
                    name = pelcoVMSServer.ConnectParams.UserName,
                };

                Pswd pswd = new Pswd()
                {
                    data = pelcoVMSServer.ConnectParams.Password.ToBase64(),
                    type = PASSWORDTYPES.PASSWORD_TEXT
                };

                yield return userAndRoleClient.UserLoginCcr(new UserLoginRequest(user, pswd)).Choice((result) =>
                 {
                     if (result != null)
                     {
                         loginId = result.loginId;
                     }
                 }, (exception) =>
                 {
                     SoapFaultHelper.HandleServiceException(responseMsg, exception);
                 });
            }

            // The delegate is always called. It receives 0 when the login failed, so callers must
            // check responseMsg rather than the id.
            returnDelegate.Invoke(loginId);
        }

        /// <summary>
        /// Logout from the Pelco VMS Server.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <param name="pelcoVMSServer">The Pelco VMS server.</param>
        /// <returns></returns>
        private IEnumerator<ITask> Logout(ResponseMsg responseMsg, PelcoVMSServer pelcoVMSServer)
        {
            Uri serviceUri = new Uri(pelcoVMSServer.ConnectParams.ServiceUri + "/control/UserAndRole-1");

            using (var userAndRoleClient = new UserAndRolePortTypeClientCcr(m_dispatcherQueue, serviceUri, pelcoVMSServer.ServiceBinding, pelcoVMSServer.ConnectParams))
            {
                UserLogoutRequest userlogoutRequest = new UserLogoutRequest(pelcoVMSServer.ConnectParams.LoginId);

                // A successful logout returns nothing of use. Only faults are recorded in
                // responseMsg.
                yield return userAndRoleClient.UserLogoutCcr(userlogoutRequest).Choice((result) =>
                {

                }, (exception) =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
            }

        }

        /// <summary>
        /// Delegate for Login.
        /// </summary>
        /// <param name="loginId"></param>
        private delegate void LoginDelegate(int loginId);

        /// <summary>
        /// Delegate for GetPelcoCamera
        /// </summary>
        /// <param name="camera"></param>
        private delegate void GetPelcoCameraReturnDelegate(PelcoVMSCamera camera);

        /// <summary>
        /// Check if the specified camera has a valid Video output service, if not the camera will not be
        /// supported in VmsView.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        private bool ValidateCamera(PelcoVMSCamera camera)
        {
            // Cameras without a VideoOutput service are rejected at connect.
            return camera != null && camera.ServiceUrls.ContainsKey(PelcoServiceType.VideoOutput);
        }

        /// <summary>
        /// Pings the camera to make sure it's still active on Pelco VMS
        /// it's used by the unit monitor.
        /// </summary>
        /// <param name="responseMsg">The response messsage response.</param>
        /// <param name="camera">Pelco Camera to ping.</param>
        /// <returns>Iterator.</returns>
        public IEnumerator<ITask> Ping(ResponseMsg responseMsg, PelcoVMSCamera camera, GetPingResponseDelegate returnDelegate)
        {
            PelcoVMSCamera newCam = null;
            Uri serviceUri = new Uri(camera.ConnectParams.ServiceUri);

            ILockPort lockPort;
            // The lock port was created when the server was first connected through Connect. Ping
            // uses the same lock so it does not overlap a connect or a cleanup.
            m_pelcoVMSServerLocks.TryGetValue(serviceUri, out lockPort);

            using (CcrLock @lock = new CcrLock(lockPort))
            {
                yield return @lock.Lock();

                // this is called as an extra option to validate the camera
                // if still exists......
                yield return new SafeIterativeTask(() => GetPelcoCamera(responseMsg, camera.ConnectParams, camera.Guid, (returnedCamera) => newCam = returnedCamera ));
            }

            if (newCam != null && responseMsg.IsOk())
            {
                DebugTrace.Info(UnitDriverName, camera.Guid, "Ping camera succeeded. Guid: ", camera.Guid.ToString(), " Camera: ",  camera.ControlUri.ToString(), " Uuid: ", camera.Uuid, " Server: ", camera.ConnectParams.ServiceUri);
            }
            else
            {
                DebugTrace.Error(UnitDriverName, camera.Guid, "Ping failed. Guid: ", camera.Guid.ToString(), "Camera: ", camera.ControlUri.ToString(), " Uuid: ", camera.Uuid, " Server: ", camera.ConnectParams.ServiceUri, " Error: ", String.IsNullOrEmpty(responseMsg.ResponseParams.StatusDetails) ? "Camera was not found." : responseMsg.ResponseParams.StatusDetails);
            }

            // The result is true only when the camera is still listed and no error was recorded.
            returnDelegate(newCam != null && responseMsg.IsOk());
        }
    }
}
