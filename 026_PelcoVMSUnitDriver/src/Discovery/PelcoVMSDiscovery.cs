/*
 * Runs an asynchronous camera discovery against a VMS web service and reports each camera found as
 * a discovery event. SendDiscoveryCommand starts or cancels a BackgroundWorker whose DoWork
 * handler, DiscoverUnits, takes the service URI and credentials from the command parameters. It
 * loads the binding and an optional client certificate from folders next to the driver assembly,
 * logs in, pages through the online camera devices, logs out, and only then emits one
 * UnitDiscovered event per camera. Every run ends with a DiscoveryCompleted event, whether it
 * finished, failed or was cancelled. Trace output for a run can be copied to a file through a
 * per-session debug listener, and Dispose cancels a running worker and blocks until it completes
 * before releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO;
using System.Net;
using Microsoft.Ccr.Core;
using Cameras.Common.Parameters;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;
using ZenlaTec;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using ZenlaTec.DranetiaServiceReferencesSarix; using DranetiaServicesSarix.DranetiaServiceReferencesSarix;

namespace PelcoVMSUnitDriver.Discovery
{
    public class PelcoVMSDiscovery : AbstractUnitDriverDiscovery
    {
        #region Fields
        /// <summary>
        /// Set once by Dispose; DiscoverUnits, OpenFileStream and WriteDebugToFile check it and do
        /// nothing once it is true.
        /// </summary>
        private bool m_disposed = false;
        /// <summary>
        /// Opened for a run only when the service URI parameter carries a file path after a '|';
        /// closed in the finally block of DiscoverUnits.
        /// </summary>
        private StreamWriter m_debugFileStream;
        /// <summary>
        /// Created and wired to DiscoverUnits in the constructor; the same worker serves every
        /// StartDiscovery, so only one discovery runs at a time.
        /// </summary>
        private BackgroundWorker m_discoveryWorker;
        #endregion

        #region IDisposable implementation
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false (the finalizer path) the worker, a managed object, is left alone
        /// and only the flag is set; once m_disposed is true, further calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_discoveryWorker != null)
                    {
                        Trace.WriteLine("Cleaning up");
                        if (m_discoveryWorker.IsBusy)
                        {
                            // The semaphore starts at zero with a maximum of one, so WaitOne
                            // blocks until the completed handler releases it once.
                            using (var isCompleted = new Semaphore(0, 1))
                            {
                                RunWorkerCompletedEventHandler handler = (sender, args) => isCompleted.Release();
                                //when cancellation is complete the RunWorkerCompleted event will fire and set isCompleted
                                m_discoveryWorker.RunWorkerCompleted += handler;
                                // Cancellation is cooperative: DiscoverUnits only notices it at
                                // its CancellationPending checks, so the wait below can last until
                                // the current service call returns.
                                m_discoveryWorker.CancelAsync();
                                isCompleted.WaitOne();
                                m_discoveryWorker.RunWorkerCompleted -= handler;
                            }
                        }
                        // Detached before disposal so the worker no longer holds a reference to
                        // this instance's handler.
                        m_discoveryWorker.DoWork -= DiscoverUnits;
                        m_discoveryWorker.Dispose();
                    }
                }
                m_disposed = true;
            }
        }

        ~PelcoVMSDiscovery()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        #endregion

        #region Properties
        public override string DiscoveryName
        {
            get { return "Pelco VMS Discovery"; }
        }
        #endregion

        #region Constructor
        public PelcoVMSDiscovery()
        {
            m_discoveryWorker = new BackgroundWorker();
            // Must be true, otherwise CancelAsync in StopDiscovery and Dispose throws
            // InvalidOperationException.
            m_discoveryWorker.WorkerSupportsCancellation = true;
            m_discoveryWorker.DoWork += DiscoverUnits;
        }
        #endregion
        #region public override methods
        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
            //No specific configurations for this driver
        }

        /// <summary>
        /// Advertises harvesting and probing through two boolean parameters, both set to true.
        /// </summary>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
            caps.Params.Add( new ParamValuePair( ParameterType.CanBeHarvested, true ) );
            caps.Params.Add( new ParamValuePair( ParameterType.CanBeProbed, true ) );
        }

        /// <summary>
        /// A CCR iterator that does all its work synchronously and yields no tasks. A null command
        /// returns without touching responseMsg, and command types not listed in the switch leave
        /// the status code unchanged.
        /// </summary>
        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            if (command == null)
            {
                yield break;
            }

            switch (command.DiscoveryCommandType)
            {
                case DiscoveryCommandType.StartDiscovery:
                    try
                    {
                        Trace.WriteLine("StartDiscovery");
                        // The parameter container becomes e.Argument in DiscoverUnits;
                        // RunWorkerAsync returns at once, so OK here only means the run was
                        // started, and results arrive later as discovery events.
                        m_discoveryWorker.RunWorkerAsync(command.Params);
                    }
                    catch (InvalidOperationException)
                    {
                        // RunWorkerAsync may throw an exception if the background worker is already busy. This is treated the same case as a
                        // discovery event.
                    }
                    // Reached both on a fresh start and when a run is already in progress, so a
                    // second StartDiscovery also answers OK without starting another run.
                    responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                    break;
                case DiscoveryCommandType.StopDiscovery:
                    try
                    {
                        Trace.WriteLine("StopDiscovery");
                        // Only requests cancellation; the running DiscoverUnits stops at its next
                        // CancellationPending check and still sends DiscoveryCompleted.
                        m_discoveryWorker.CancelAsync();
                    }
                    catch
                    {
                        // it should never happen but CancelAsync may also throw an exception if the background worker has not finished constructing.
                    }
                    responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                    break;
                // Probe and Harvest both answer NotImplemented.
                case DiscoveryCommandType.Probe:
                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                    break;
                case DiscoveryCommandType.Harvest:
                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                    break;
            }

            yield break;
        }

        /// <summary>
        /// The configuration is acknowledged with OK and not stored.
        /// </summary>
        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Cameras are collected from all pages and the session is logged out before any
        /// UnitDiscovered event is sent, so a failure or cancellation before that point emits none.
        /// Cancellation checks between stages throw OperationCanceledException, which maps to
        /// e.Cancel. Any other exception is logged and swallowed, and the finally block always
        /// sends DiscoveryCompleted.
        /// </summary>
        private void DiscoverUnits(object sender, DoWorkEventArgs e)
        {
            if (m_disposed)
            {
                return;
            }

            // A fresh id per run, "PelcoVMS_" followed by a new GUID, scopes the DebugTrace
            // messages and the listener subscription to this run.
            var sessionId = $"PelcoVMS_{Guid.NewGuid()}";
            var listener = new DebugTraceListener();
            listener.OnDebugTrace += WriteDebugToFile;
            try
            {
                DebugTrace.SubscribeListener(listener, sessionId);

                var worker = sender as BackgroundWorker;

                var loginfo = new PelcoConnectParams();
                
                // If e.Argument is not a ParamValuePairContainer, argument is null and the next
                // line throws; the generic catch logs it and completion is still reported.
                var argument = e.Argument as ParamValuePairContainer;
                var arrayUri = argument.GetPairOfType( ParameterType.UnitSpecific_ServiceUri ).Value.Split('|');             
                if(arrayUri.Count() > 1)
                {
                    OpenFileStream(arrayUri[1]);
                }

                // A malformed URI throws UriFormatException here, which ends the run through the
                // generic catch.
                var serviceBaseUri = PelcoVMSHelpers.GetServiceBaseUri( new Uri( arrayUri[0] ) );

                DebugTrace.Info(sessionId, Guid.Empty, "=======================================================");
                DebugTrace.Info(sessionId, Guid.Empty, "Starting discovery...");
                DebugTrace.Info(sessionId, Guid.Empty, "Service Uri: ", serviceBaseUri.ToString() );

                //Get the requested URL scheme so we know if we have to use SSL or not
                loginfo.UseSSL = string.Equals(serviceBaseUri.Scheme, "https", StringComparison.InvariantCultureIgnoreCase);
                // UseSSL comes from a case-insensitive match on the https scheme.
                // RefuseUnsecureAuth is not assigned in this method, so its value is whatever
                // PelcoConnectParams holds on construction. When it is true and the scheme is
                // http, the run stops here and the finally block still reports completion.
                if (!loginfo.UseSSL && loginfo.RefuseUnsecureAuth)
                {
                    DebugTrace.Info(sessionId, Guid.Empty, "The system is configured to be secure, but Pelco VMS is not using SSL. Please activate SSL or allow Basic authentication.");
                    return;
                }

                DebugTrace.Info(sessionId, Guid.Empty, "Using TLS1.2: ", loginfo.UseSSL.ToString());
                DebugTrace.Info(sessionId, Guid.Empty, "Loading driver configuration" );
                PelcoVMSDriverConfiguration driverConfig;
                // The configuration XML, the binding folder and the certificate folder are all
                // resolved relative to the driver assembly's folder, so they must sit beside the
                // DLL.
                LoadDriverConfigurationHelpers.LoadDriverConfiguration( Path.Combine(GetDriverAssemblyPath(), "PelcoVMSDriverConfiguration.xml"), out driverConfig );

                DebugTrace.Info(sessionId, Guid.Empty, "Loading bindings" );
                Binding binding;
                // A false return aborts the run through the generic catch.
                if (!PelcoLoadConfigurationHelpers.LoadBinding(Path.Combine(GetDriverAssemblyPath(), "PelcoVMSBindings") + Path.DirectorySeparatorChar, driverConfig, serviceBaseUri, sessionId, out binding))
                {
                    throw new Exception("There was an error when loading the connection binding. Discovery aborted." );
                }

                // Both name and password must be present; if only one is supplied, neither is
                // copied and loginfo keeps its defaults.
                if (argument.Contains( ParameterType.DriverUserName ) && argument.Contains(ParameterType.DriverUserPassword ))
                {
                    loginfo.UserName = argument.GetPairOfType( ParameterType.DriverUserName ).Value;
                    loginfo.Password = argument.GetPairOfType( ParameterType.DriverUserPassword ).Value;
                }

                GetDevicesResponse response;
                var allDevices = new List<PelcoVMSCamera>();
                int pageSeq = 0;
                var queryId = string.Empty;
                // Credentials are read before this block because the certificate loader receives
                // loginfo.Password.
                if (loginfo.UseSSL)
                {
                    // ServicePointManager.SecurityProtocol is process-wide, so this also limits
                    // other ServicePointManager-based connections in the same process to TLS 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    string certificateDirectory = Path.Combine(GetDriverAssemblyPath(), "PelcoVMSClientCertificates") + Path.DirectorySeparatorChar;
                    DebugTrace.Info(sessionId, Guid.Empty, "Loading client certificate from ", certificateDirectory );
                    loginfo.ClientCertificate = PelcoLoadConfigurationHelpers.LoadClientCertificate( certificateDirectory, serviceBaseUri, loginfo.Password, sessionId );
                    if (loginfo.ClientCertificate == null)
                    {
                        throw new Exception("There was an error when loading the client certificate. Discovery aborted.");
                    }
                }

                // Every service call uses its own client, built on the shared binding with an
                // endpoint path appended to the base URI. Under SSL the client certificate has to
                // be set before any call, and each client gets the header inspector.
                using (UserAndRolePortTypeClient userAndRolePortClient = new UserAndRolePortTypeClient(binding, new EndpointAddress(serviceBaseUri.ToString() + "control/UserAndRole-1")))
                {
                    if (loginfo.UseSSL)
                    {
                        if (!userAndRolePortClient.SetClientAuthentication(loginfo))
                        {
                            throw new Exception("Could not set the client certificate in the client service. Discovery aborted.");
                        }
                    }
                    userAndRolePortClient.Endpoint.Behaviors.Add(new PelcoHeaderMessageInspector(loginfo));
                    string pswdData64 = loginfo.Password.ToBase64();

                    var loginreq = new UserLoginRequest(new User { name = loginfo.UserName }, new Pswd() { data = pswdData64, type = PASSWORDTYPES.SHA1 });
                    var loginResp = userAndRolePortClient.UserLogin(loginreq);
                    // The loginId is kept in loginfo and passed to UserLogout once paging is done.
                    loginfo.LoginId = loginResp.loginId;
                    DebugTrace.Info(sessionId, Guid.Empty, "Login succeeded" );
                }

                // Checked between stages rather than during calls, so a cancel takes effect only
                // after the current request returns.
                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                // pageSeq 0 means first request: GetDevices sends the full query, and later pages
                // use GetPage with the saved queryId. If a page returns next "2", pageSeq becomes
                // 2 and the following pass calls GetPage with next "2". The loop ends when
                // pageResp is missing, when next is not an integer (break), or when next parses to
                // 0 (the while test).
                do
                {
                    using (DeviceRegistryPortTypeClient deviceRegPortClient = new DeviceRegistryPortTypeClient(binding, new EndpointAddress(serviceBaseUri.ToString() + "control/DeviceRegistry-1")))
                    {
                        if (loginfo.UseSSL)
                        {
                            if (!deviceRegPortClient.SetClientAuthentication(loginfo))
                            {
                                throw new Exception("Could not set the client certificate in the client service. Discovery aborted.");
                            }
                        }

                        deviceRegPortClient.Endpoint.Behaviors.Add(new PelcoHeaderMessageInspector(loginfo));

                        Page page = null;
                        if (pageSeq == 0)
                        {
                            // Asks only for online devices of the camera type; the flags add up to
                            // 1+2+4+16+32 = 55, leaving out RootOnly and GetExpireTime.
                            UpnpDvcQuery upnpDvcQuery = new UpnpDvcQuery()
                            {
                                queryFlags = (int)(eQueryFlags.DatabaseIds | eQueryFlags.Types | eQueryFlags.GetStates | eQueryFlags.AllAttributes | eQueryFlags.AllServiceInfo),
                                queryFlagsSpecified = true,
                                upnpStates = new[]
                                                                                               { 
                                    new UpnpStates() {upnpStateSpecified = true, upnpState = (int) eUpnpStates.Online }
                                },
                                dvcTypeQueryStrs = new DvcTypeQueryStrs()
                                {
                                    item = new DvcTypeItem()
                                    {
                                        str = "urn:schemas-pelco-com:device:Camera:1"
                                    }
                                }
                            };
                            DebugTrace.Info(sessionId, Guid.Empty, "GetDevices..." );
                            response = deviceRegPortClient.GetDevices(new GetDevicesRequest(upnpDvcQuery, ""));
                            // A null first response leaves page null; the error branch below logs
                            // it, and because pageSeq is still 0 the loop ends with no cameras.
                            if (response != null)
                            {
                                page = response.page;
                            }
                        }
                        else
                        {
                            DebugTrace.Info(sessionId, Guid.Empty, "GetPage ", pageSeq.ToString(),"...");
                            var pageReq = new PageReq()
                            {
                                queryId = queryId,
                                next = pageSeq.ToString()
                            };
                            GetPageResponse pageResponse = deviceRegPortClient.GetPage(new GetPageRequest(pageReq));
                            if (pageResponse != null)
                            {
                                page = pageResponse.page;
                            }
                            else
                            {
                                DebugTrace.Error(sessionId, Guid.Empty, "GetPage ", pageSeq.ToString(), " response is null" );
                            }
                        }

                        if (page != null)
                        {
                            // Cameras from every page are added to one list; no events are sent
                            // yet.
                            allDevices.AddRange(PelcoVMSHelpers.GetDiscoveryCameras(page.item));
                            // When TryParse fails it sets pageSeq to 0, but the break leaves the
                            // loop before the while test in any case.
                            if ((page.pageResp == null) || (!int.TryParse(page.pageResp.next, out pageSeq)))
                            {
                                break;
                            }
                            queryId = page.pageResp.queryId;
                        }
                        else
                        {
                            DebugTrace.Error(sessionId, Guid.Empty, "GetPageResponse.page (", pageSeq.ToString(), ") is null" );
                        }
                    };

                    if (worker.CancellationPending)
                    {
                        throw new OperationCanceledException();
                    }
                } 
                while (pageSeq != 0); // Query for remaining data sets

                // Reached only when paging ended without an exception or cancellation; it closes
                // the session using the loginId from login.
                using (UserAndRolePortTypeClient userAndRolePortClient = new UserAndRolePortTypeClient(binding, new EndpointAddress(serviceBaseUri.ToString() + "control/UserAndRole-1")))
                {
                    if (loginfo.UseSSL)
                    {
                        if (!userAndRolePortClient.SetClientAuthentication(loginfo))
                        {
                            throw new Exception("Could not set the client certificate in the client service. Discovery aborted.");
                        }
                    }
                    userAndRolePortClient.Endpoint.Behaviors.Add(new PelcoHeaderMessageInspector(loginfo));
                    userAndRolePortClient.UserLogout(new UserLogoutRequest(loginfo.LoginId));
                }

                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                DebugTrace.Info(sessionId, Guid.Empty, allDevices.Count.ToString()," cameras Found." );

                // One event per camera, with a cancellation check after each, so a stop partway
                // through leaves earlier cameras reported and later ones not.
                foreach (var device in allDevices)
                {
                    OnDiscoveryEvent odeEvent = new OnDiscoveryEvent();
                    odeEvent.DiscoveryEventType = DiscoveryEventType.UnitDiscovered;
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.OnConnect_DriverName, "Pelco VMS"));
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.UnitMaker, "Pelco"));
                    // The "B" format gives 32 hex digits with hyphens, enclosed in braces.
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitGuid, device.Guid.ToString("B")));
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.UnitFriendlyName, device.Name));
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.OnConnect_UnitPort, serviceBaseUri.Port));
                    // The service host is resolved again for each camera, and every camera shares
                    // this address and port. The first address returned is used, and the host name
                    // is the fallback when there is none.
                    var ipAddress = Dns.GetHostAddresses(serviceBaseUri.DnsSafeHost).FirstOrDefault();
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.UnitAddress, ipAddress != null ? ipAddress.ToString() : serviceBaseUri.DnsSafeHost));
                    // Required when the service URI is https, NotSupported otherwise.
                    odeEvent.Params.Add( new ParamValuePair(ParameterType.UnitSslOption, loginfo.UseSSL ? ExtensionSslStatus.Required.ToString() : ExtensionSslStatus.NotSupported.ToString() ) );
                    odeEvent.Params.Add(new ParamValuePair(ParameterType.UnitCanBeProbed, true));

                    // HasPTZ decides whether the unit class is PTZCamera or VideoSource.
                    if(device.HasPTZ())                    
                    {
                        odeEvent.Params.Add( new ParamValuePair( ParameterType.OnDiscovered_UnitClass, ExtensionUnitClass.PTZCamera.ToString() ) );                              
                    }
                    else
                    {
                        odeEvent.Params.Add( new ParamValuePair( ParameterType.OnDiscovered_UnitClass, ExtensionUnitClass.VideoSource.ToString() ) );
                    }

                    // post the discovered device to the clients (typically the Driver Harvester application)
                    m_comAdapter.SendBackDiscoveryEvent( device.Guid, odeEvent );

                    var msg = $"Unit discovered: {device.Name}\r\n  UUID: {device.Uuid} Unit guid: {device.Guid}";
                    DebugTrace.Info(sessionId, Guid.Empty, msg );
                    Trace.WriteLine(msg);

                    if (worker.CancellationPending)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                DebugTrace.Info(sessionId, Guid.Empty, "Discovery was cancelled.");
                Trace.WriteLine("Discovery canceled" );                
                // Marks the run as cancelled for the worker's RunWorkerCompleted arguments.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                // The message and any non-empty inner message are logged to the session. The
                // exception is not rethrown, so the worker completes normally.
                StringBuilder sb = new StringBuilder("Exception during discovery: ");
                sb.Append(ex.Message);
                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                {
                    sb.Append(" Inner exception: ").Append(ex.InnerException.Message);
                }
                DebugTrace.Error(sessionId, Guid.Empty, sb.ToString());
                Trace.Write($"Pelco VMS Discovery error:\r\n{ex.Message}" );

            }
            finally
            {
                // Sent on every exit path, including the early return and errors, with Guid.Empty
                // because it concerns the run rather than a unit. The closing separator is logged
                // before the file is closed and the listener detached, so it still reaches the
                // file.
                m_comAdapter.SendBackDiscoveryEvent( Guid.Empty, new OnDiscoveryEvent( DiscoveryEventType.DiscoveryCompleted ) );
                DebugTrace.Info(sessionId, Guid.Empty, "=======================================================");
                if (m_debugFileStream != null)
                {
                    m_debugFileStream.Close();
                }
                listener.OnDebugTrace -= WriteDebugToFile;
                DebugTrace.UnsubscribeListener(sessionId);
            }
        }

        /// <summary>
        /// Opens in append mode, so successive runs add to the same file. Failures such as a bad
        /// path are swallowed and leave the field unchanged, and the run continues without file
        /// logging.
        /// </summary>
        private void OpenFileStream(string filePath)
        {
            if (m_disposed)
            {
                return;
            }
            try
            {
                m_debugFileStream = new StreamWriter(filePath, true);
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Listener callback that writes one "StatusCode:StatusDetails" line per trace; write
        /// errors are swallowed so file logging never disturbs discovery.
        /// </summary>
        private void WriteDebugToFile(Guid unitGuid, ResponseParams responseParams)
        {
            if (m_disposed || m_debugFileStream == null)
            {
                return;
            }
            try
            {
                m_debugFileStream.WriteLine($"{responseParams.StatusCode}:{responseParams.StatusDetails}");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resolves the folder of the assembly that contains this class, which is this driver's
        /// assembly.
        /// </summary>
        private string GetDriverAssemblyPath()
        {
            // Location of the assembly that defines this type; GetDirectoryName strips the file
            // name.
            string assemblyLocation = typeof(PelcoVMSDiscovery).Assembly.Location;
            return Path.GetDirectoryName(assemblyLocation);
        }
        #endregion
    }
}
