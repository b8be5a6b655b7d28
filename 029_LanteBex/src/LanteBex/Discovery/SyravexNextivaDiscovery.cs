/*
 * Discovers the cameras on a Nextiva server in the background and reports each one as a discovery
 * event. StartDiscovery passes the command parameters to a BackgroundWorker whose DoWork handler,
 * DiscoverUnits, loads the driver configuration and binding, logs on with a synchronous client,
 * fetches the camera list and sends one UnitDiscovered event per camera, then a DiscoveryCompleted
 * event. StopDiscovery and Dispose only request cancellation, which DiscoverUnits checks between
 * steps and after each camera. The COM adapter at the end wraps a new discovery instance and
 * initialises it with itself and its dispatcher queue.
 */
using System;
using System.Collections.Generic;
using UnitDriverCommon;
using UnitDriversInterfaces;
using System.Collections;
using Microsoft.Ccr.Core;
using System.Diagnostics;
using UnitDriverBase;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using LanteBex.Communication;
using NextivaWS;
using System.Net;
using System.ServiceModel.Channels;
using UnitDriverBase.Helpers;

namespace LanteBex.Discovery
{
    public class SyravexNextivaDiscovery : AbstractUnitDriverDiscovery
    {
        /// <summary>
        /// Set once by Dispose; DiscoverUnits checks it first, so a run that starts after disposal
        /// does nothing and sends no events.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Created in the constructor and reused for every StartDiscovery, so only one discovery
        /// run can be active at a time.
        /// </summary>
        private BackgroundWorker m_discoveryWorker = null;

        /// <summary>
        /// The leading backslash is trimmed before Path.Combine, because a rooted second argument
        /// would make Path.Combine drop the assembly folder.
        /// </summary>
        private const string DriverXmlConfigurationPath = @"\SyravexNextivaDriverConfiguration.xml";
        private const string BindingsFolderPath = @"\SyravexNextivaBindings\";

        #region IDisposable Members

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer; the worker is only touched when disposing is true,
        /// since from the finalizer it may already have been finalized.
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
                            using (Semaphore s = new Semaphore(0, 1))
                            {
                                RunWorkerCompletedEventHandler handler =
                                    new RunWorkerCompletedEventHandler(
                                    delegate(object sender, RunWorkerCompletedEventArgs args) { s.Release(); });

                                m_discoveryWorker.RunWorkerCompleted += handler;
                                m_discoveryWorker.CancelAsync();
                                // Blocks the disposing thread until the running DiscoverUnits has
                                // returned, so the worker is never disposed while the handler
                                // still uses it.
                                s.WaitOne();
                                m_discoveryWorker.RunWorkerCompleted -= handler;
                            }
                        }
                        // Detaching the handler before Dispose keeps the discovery object from
                        // being referenced by the worker's event after cleanup.
                        m_discoveryWorker.DoWork -= new DoWorkEventHandler(DiscoverUnits);
                        m_discoveryWorker.Dispose();
                    }
                }

                m_disposed = true;
            }
        }

        ~SyravexNextivaDiscovery()
        {
            Dispose(false);
        }
        #endregion

        public override string DiscoveryName
        {
            get { return "Syravex Nextiva Discovery"; }
        }

        public SyravexNextivaDiscovery()
        {
            m_discoveryWorker = new BackgroundWorker();
            // Without this, CancelAsync throws and the CancellationPending checks in DiscoverUnits
            // would never become true.
            m_discoveryWorker.WorkerSupportsCancellation = true;
            m_discoveryWorker.DoWork += new DoWorkEventHandler(DiscoverUnits);
        }

        #region IUnitDriverDiscovery Members


        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }


        /// <summary>
        /// Advertises start/stop commands, matching the StartDiscovery and StopDiscovery cases
        /// handled in SendDiscoveryCommand.
        /// </summary>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
            caps.Params.Add(new ParamValuePair(UnitDriverCommon.ParameterType.StartStopCommands, true));
            caps.Params.Add(new ParamValuePair(UnitDriverCommon.ParameterType.SortingParams, true));
        }


        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    case DiscoveryCommandType.StartDiscovery:
                        {
                            try
                            {
                                Trace.WriteLine("StartDiscovery");
                                // RunWorkerAsync throws InvalidOperationException when the worker
                                // is already busy; that is caught, so a second start leaves the
                                // running discovery as it is and still reports OK.
                                m_discoveryWorker.RunWorkerAsync(command.Params);
                            }
                            catch (InvalidOperationException)
                            {
                            }
                            responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
                            break;
                        }
                    case DiscoveryCommandType.StopDiscovery:
                        {
                            try
                            {
                                Trace.WriteLine("StopDiscovery");
                                // Only sets a flag; the run stops at its next CancellationPending
                                // check, and the DiscoveryCompleted event still follows.
                                m_discoveryWorker.CancelAsync();
                            }
                            catch { }
                            responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
                            break;
                        }
                    // User input and synchronous discovery are not supported and are answered with
                    // InvalidParameter.
                    case DiscoveryCommandType.UserInput:
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            break;
                        }
                    case DiscoveryCommandType.DoDiscoverySync:
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            break;
                        }
                    // Any other command type leaves the status code as the caller set it.
                    default:
                        break;
                }
            }
            yield break;
        }

        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        #endregion

        /// <summary>
        /// Runs on the worker thread; every error ends up logged or turned into a cancellation, and
        /// the finally block logs out and sends DiscoveryCompleted for every run that passes the
        /// disposed check.
        /// </summary>
        private void DiscoverUnits(object sender, DoWorkEventArgs e)
        {
            if (m_disposed)
            {
                return;
            }
            NextivaClientSync nextivaClient = null;
            try
            {
                nextivaClient = new NextivaClientSync();

                BackgroundWorker worker = sender as BackgroundWorker;
                ParamValuePairContainer parameters = e.Argument as ParamValuePairContainer;

                // The ServerIP parameter carries the service address given to the client;
                // ServerUrl and ServerPort below are read back from the client after this
                // assignment.
                string serverUrl = parameters.GetPairOfType(ParameterType.ServerIP).Value;

                nextivaClient.NextivaServiceUri = serverUrl;


                SyravexNextivaDriverConfiguration driverConfiguration;
                // Loads the same driver configuration file the driver uses, then the binding for
                // this server from the bindings folder.
                UnitDriverBase.Helpers.LoadDriverConfigurationHelpers.LoadDriverConfiguration<SyravexNextivaDriverConfiguration>(
                    Path.Combine(GetDriverAssemblyPath(), DriverXmlConfigurationPath.Trim('\\')), out driverConfiguration);

                Binding binding;
                LoadConfigurationHelper.LoadBinding(
                    Path.Combine(GetDriverAssemblyPath(), BindingsFolderPath.Trim('\\')), driverConfiguration, serverUrl, out binding);
                nextivaClient.NextivaServiceBinding = binding;

                IPAddress serverIp = null;
                int serverPort = 80;
                try
                {
                    // Reports the first address DNS returns for the host; any exception still
                    // reaches the outer catch after the finally block runs.
                    serverIp = Dns.GetHostAddresses(nextivaClient.ServerUrl)[0];
                    serverPort = nextivaClient.ServerPort;
                }
                finally
                {
                    if (null == serverIp)
                    {
                        serverIp = new IPAddress(0);
                    }
                }

                string login = parameters.GetPairOfType(ParameterType.LoginName).Value;
                string password = parameters.GetPairOfType(ParameterType.DiscoverySpecific_Password).Value;

                // Cancellation is checked before and after each blocking web service call, so a
                // stop request takes effect at the next step boundary.
                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                Trace.WriteLine("Logging in to Nextiva System...");
                // Logon failures throw and are reported by the general catch below, with no
                // UnitDiscovered events sent.
                nextivaClient.ConnectAndLogonService(login, password);

                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                Trace.WriteLine("Getting camera list...");

                CameraBasicInfo[] cameras = nextivaClient.GetCameraList();

                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                foreach (CameraBasicInfo cam in cameras)
                {
                    // Uses disambiguator 18, the same value CLanteBex returns from
                    // GetDriverGuidDisambiguator, so a discovered guid equals the key the driver
                    // uses in its camera dictionary on connect.
                    Guid guid = SyravexNextivaHelpers.GenerateGuidFromUnitInfo(cam, 18);
                    OnDiscoveryEvent discEvt = new OnDiscoveryEvent();

                    discEvt.DiscoveryEventType = DiscoveryEventType.UnitDiscovered;

                    discEvt.Params.Add(new ParamValuePair(ParameterType.OnConnect_DriverName, "Nextiva"));
                    discEvt.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitGuid, guid.ToString("B")));
                    discEvt.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitName, cam.Name));
                    // Every camera on the server is reported with the server's port and address,
                    // not an address of its own.
                    discEvt.Params.Add(new ParamValuePair(ParameterType.IPPort, serverPort.ToString()));
                    discEvt.Params.Add(new ParamValuePair(ParameterType.IPAddress, serverIp.ToString()));
                    discEvt.Params.Add(new ParamValuePair(ParameterType.OnlineCapability, true));
                    // PTZ cameras are reported as PTZCamera, all others as VideoSource.
                    if (false != (cam.IsPtz))
                    {
                        discEvt.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitClass, UnitDriverCommon.ExtensionUnitClass.PTZCamera.ToString()));
                    }
                    else
                    {
                        discEvt.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitClass, UnitDriverCommon.ExtensionUnitClass.VideoSource.ToString()));
                    }
                    // Events are sent one camera at a time, so cameras sent before a cancellation
                    // or error remain reported.
                    m_comAdapter.SendBackDiscoveryEvent(guid, discEvt);

                    Trace.WriteLine(
                        String.Format(
                            "Unit discovered: {0}\r\n" +
                            "  Site ID: {1} Resource ID: {2}\r\n" +
                            "  Unit guid: {3}",
                                cam.Name,
                                cam.SiteResourceID, cam.ResourceID,
                                guid.ToString()
                        )
                    );
                    if (worker.CancellationPending)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Trace.WriteLine("Discovery canceled");
                // Marks the run as cancelled in the worker's completion arguments instead of
                // treating it as an error.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                // Other failures are only traced; the run then ends normally through the finally
                // block.
                Trace.Write(
                    String.Format("Nextiva Discovery error:\r\n{0}",
                        ex.Message)
                    );
            }
            finally
            {
                // Runs whenever a client was created, even if logon failed or was never reached.
                if (nextivaClient != null)
                {
                    nextivaClient.Logout();
                    nextivaClient.Dispose();
                }
                // Guid.Empty marks this event as belonging to the run, not to a unit.
                m_comAdapter.SendBackDiscoveryEvent(Guid.Empty,
                    new OnDiscoveryEvent(DiscoveryEventType.DiscoveryCompleted));
            }
        }

        private string GetDriverAssemblyPath()
        {
            // Uses the assembly that defines this class, so the path is this driver's folder.
            return Path.GetDirectoryName(typeof(SyravexNextivaDiscovery).Assembly.Location);
        }
    }

    /// <summary>
    /// Need to set the flag so that ODDF can pick up our OnOperationSucceeded message.
    /// </summary>
    [ComVisible(true),
     Guid("17bb94b7-2543-4c6d-92b3-264d2bf6035f"),
     ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverDiscoveryEvents)),
    ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverDiscovery)),
    ObfuscationAttribute(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class SyravexNextivaDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public SyravexNextivaDiscoveryComAdapter()
            : base(new SyravexNextivaDiscovery())
        {
            // Called in the constructor so the discovery has its adapter and dispatcher queue
            // before any command reaches it.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
