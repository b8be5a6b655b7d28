/*
 * Discovers ONVIF devices and reports them to the host through m_comAdapter. Discovery sends
 * either one probe with no target address or one targeted probe per address in an IPv4 range. Each
 * device a probe finds is reported at once, then queried over ONVIF (device information,
 * capabilities, services, audio) and reported again with enriched parameters. One shared timer
 * decides when discovery is over: a completed probe sets it to one minute, each device query
 * resets it to twenty seconds, and when it fires DiscoveryCompleted is sent unless discovery was
 * stopped. Reboot and change-IP commands connect to a device using credentials carried in the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using IPAddress = System.Net.IPAddress;
using Capabilities = OnvifServicesLatest.Capabilities;
using System.Reflection;
using System.Timers;
using System.IO;
using Cameras.Common;
using Cameras.Common.Parameters;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesLatest.Media;
using OnvifCommon;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Discovery;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using System.Xml;

namespace ONVIFUnitDriver.Discovery
{
    /// <summary>
    /// Implementation of the ONVIF discovery driver.
    /// </summary>
    public class OnvifDiscovery : AbstractUnitDriverDiscovery
    {
        //! Discovery configuration for the driver.
        protected OnvifDiscoveryConfiguration DiscoveryConfiguration { get; private set; }
        //! Stop flag for the discovery process.
        protected bool m_discoveryStopFlag;
        //! Pointer to the current discovery probe.
        protected DiscoveryProbe m_discoveryProbe;
        //! A collection of all of the discovery probes issued.
        protected readonly List<DiscoveryProbe> m_discoveryProbes = new List<DiscoveryProbe>();
        //! Timer object for cleanup.
        private Timer m_discoveryCompletedTimer;
        //! One minute.
        private const int ONE_MINUTE = 60000;
        //! Twenty seconds.
        private const int TWENTY_SECONDS = 20000;
        //! Specific manufacturer name (if available)
        protected string m_manufacturerName = string.Empty;
        //! Model name
        protected string m_defaultProductType = "ONVIF";
        //! This flag causes unit to be removed if cannot communicate with unit
        protected bool m_removeUnitOnConnectionError = false;
        //! A thread-safe dictionary for holding the discovered units. In case we discovered some new unit, we first check that it is not already in dictionary.
        protected readonly ThreadSafeDictionary<Guid, ParamValuePairContainer> m_unitDictionary = new ThreadSafeDictionary<Guid, ParamValuePairContainer>();

        #region IDisposable implementation

        /// <summary>
        /// Cleanup the outstanding discovery queries.
        /// </summary>
        public override void Dispose()
        {
            // Dispose(true) releases the probes and the timer; SuppressFinalize keeps the
            // finalizer from running Dispose(false) afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //! Flag to indicate in process of disposing
        protected bool m_disposed = false;
                
        /// <summary>
        /// Cleanup the outstanding discovery queries in derived classes.
        /// </summary>
        /// <param name="disposing">If true this instance is being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The cleanup runs at most once, because a second call finds m_disposed already set.
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_discoveryProbes.Any())
                    {
                        // Each probe is unhooked before it is disposed, so a late ProbeCompleted
                        // or DeviceFound from it cannot reach this instance.
                        foreach (var probe in m_discoveryProbes)
                        {
                            // unregister event handlers
                            probe.ProbeCompleted -= OnProbeCompleted;
                            probe.DeviceFound -= OnDeviceFound;
                            probe.Dispose();
                        }

                        m_discoveryProbes.Clear();
                    }

                    // The timer is nulled after disposal; OnDeviceFound and OnProbeCompleted
                    // return early once m_disposed is set, so they do not reach the nulled field.
                    if (m_discoveryCompletedTimer != null)
                    {
                        m_discoveryCompletedTimer.Dispose();
                        m_discoveryCompletedTimer = null;
                    }
                }
            }
            // The flag is set on both paths, so the finalizer path (disposing false) also marks
            // the instance disposed while leaving managed objects alone.
            m_disposed = true;

        }
        
        #endregion

        #region AbstractUnitDriverDiscovery
        /// <summary>
        /// Constructor
        /// </summary>
        public OnvifDiscovery()
        {
            // The timer is created stopped and is given an interval only when it is started: one
            // minute by OnProbeCompleted and twenty seconds by GetDiscoveryCapsInContext. As a
            // System.Timers.Timer, it raises Elapsed on a thread-pool thread.
            m_discoveryCompletedTimer = new Timer();
            m_discoveryCompletedTimer.Elapsed += OnUnitCapsReceivedAndDiscoveryFinished;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~OnvifDiscovery()
        {
            // The finalizer path only sets m_disposed and does not touch the probes or the timer.
            Dispose(false);
        }

        /// <summary>
        /// Chains to the base initialisation, then loads the discovery configuration. OnDeviceFound
        /// and GetDiscoveryCapsInContext read DiscoveryConfiguration, so Init must run before any
        /// probe reports a device.
        /// </summary>
        public override void Init(IUnitDriverDiscoveryCallbacks comAdapter, DispatcherQueue dispatcherQueue)
        {
            base.Init(comAdapter, dispatcherQueue);

            // The configuration file name starts with a backslash; it is joined to the directory
            // path without it, so the path also holds where the separator is '/'.
            OnvifDiscoveryConfiguration onvifDiscoveryConfiguration;
            // Read Discovery configuration
            LoadDriverConfigurationHelpers.LoadDriverConfiguration(Path.Combine(GetCallingAssemblyPath(), DiscoveryConfigurationFile.TrimStart('\\')), out onvifDiscoveryConfiguration);
            DiscoveryConfiguration = onvifDiscoveryConfiguration;
        }

        /// <summary>
        /// Driver name.
        /// </summary>
        public override string DiscoveryName
        {
            get { return "ONVIFDiscovery"; }
        }

        /// <summary>
        /// Definition of discovery configuration file
        /// </summary>
        protected virtual string DiscoveryConfigurationFile
        {
            // Derived drivers can override this so that Init loads a different file name from the
            // same directory.
            get { return @"\OnvifDiscoveryConfiguration.xml"; }
        }
        
        /// <summary>
        /// Sets discovery specific configutration.
        /// </summary>
        /// <param name="configParams">Specific configuration.</param>
        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }

        /// <summary>
        /// Puts driver discovery capabilities in provided container.
        /// </summary>
        /// <param name="caps">Container for driver discovery capabilities.</param>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            // The three flags are fixed and do not depend on the configuration or on any
            // discovered device.
            caps = new OnDiscoveryGetCaps();

            caps.Params.Add(new ParamValuePair(ParameterType.DeviceDiscoverable, true));
            caps.Params.Add(new ParamValuePair(ParameterType.DeviceDiscoverableByIpScanRange, false));
            caps.Params.Add(new ParamValuePair(ParameterType.IsScanningPortSupported, true));
        }

        /// <summary>
        /// Sends discovery command.
        /// </summary>
        /// <param name="unitGuid">Target unit guid.</param>
        /// <param name="command">Discovery command.</param>
        /// <param name="responseMsg">Response message for response execution.</param>
        /// <returns>Enumerator to continue with the next handler in chain.</returns>
        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            // A null command leaves responseMsg untouched, so the caller sees whatever status it
            // already held.
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    // Start and Stop run synchronously and then reach the OK status below, and so
                    // does any command type not listed here.
                    case DiscoveryCommandType.StartDiscovery:
                        StartDiscovery(command);
                        break;

                    case DiscoveryCommandType.StopDiscovery:
                        StopDiscovery();
                        break;

                    // Reboot and ChangeIP run as nested iterative tasks and leave with yield
                    // break. The OK assignment below is therefore skipped, and the status stays as
                    // those methods set it, for example a fault recorded through SoapFaultHelper.
                    case DiscoveryCommandType.RebootUnit:
                        {
                            yield return new SafeIterativeTask(() => RebootUnit(command, responseMsg));
                        }
                        yield break;

                    case DiscoveryCommandType.ChangeIP:
                        {
                            yield return new SafeIterativeTask(() => ChangeIP(command, responseMsg));
                        }
                        yield break;
                }

                responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
            }
        }

        /// <summary>
        /// Starts discovery process.
        /// </summary>
        protected void StartDiscovery(DiscoveryCommand command)
        {
            // clear any pre-existing stop flag
            m_discoveryStopFlag = false;

            // Verify whether we need to send targeted discovery withing specific IP range.
            if (command.Params.TryGetValue(ParameterType.IpScanning, out bool ipScan) && ipScan)
            {
                // A range scan sends one targeted probe per address in the range.
                StartIpScan(command);
            }
            else
            {
                // Without IpScanning set to true, a single probe goes out with no target address.
                CreateAndSendProbe(command);
            }
        }

        /// <summary>
        /// Stops discovery process.
        /// </summary>
        protected void StopDiscovery()
        {
            // Set the stop flag.
            m_discoveryStopFlag = true;

            // Cancel outstanding probes if needed.
            foreach (var probe in m_discoveryProbes)
            {
                // Each outstanding probe is cancelled and disposed. The stop flag set above then
                // keeps the timer handler from sending DiscoveryCompleted for this run.
                probe.CancelProbe();
                probe.Dispose();
            }

            // Once the list is cleared, Dispose finds no probes left from this run.
            m_discoveryProbes.Clear();
        }
        
        /// <summary>
        /// Create discovery probe and send it.
        /// </summary>
        /// <param name="command">Discovery command.</param>
        /// <param name="ip">Target device IP. <c>null</c> for multicast.</param>
        public void CreateAndSendProbe(DiscoveryCommand command, string ip = null)
        {
            // Create a new probe instance.
            var probe = new DiscoveryProbe();

            // Register probe.
            m_discoveryProbes.Add(probe);

            // Subscribe for notifications.
            probe.ProbeCompleted += OnProbeCompleted;
            // The probe is added to m_discoveryProbes so that StopDiscovery and Dispose can reach
            // it. Its handlers are attached before SendProbe, so events raised while the probe is
            // being sent still reach this instance.
            probe.DeviceFound += OnDeviceFound;

            // Send probe request.
            probe.SendProbe(command, ip);
        }

        /// <summary>
        /// Start IP scanning.
        /// </summary>
        /// <param name="command">Discovery command.</param>
        public void StartIpScan(DiscoveryCommand command)
        {
            // Both ends of the range must be present and must parse as IP addresses. Otherwise a
            // DiscoveryCompleted event is sent straight away, so the host is not left waiting.
            if (command.Params.TryGetValue(ParameterType.IpScanningIpBegin, out string scanStart) && command.Params.TryGetValue(ParameterType.IpScanningIpEnd, out string scanEnd))
            {
                if (IPAddress.TryParse(scanStart, out IPAddress ipStart) && IPAddress.TryParse(scanEnd, out IPAddress ipEnd))
                {
                    // Get first IP.
                    ulong startIpFirst = BitConverter.ToUInt32(ipStart.GetAddressBytes().Reverse().ToArray(), 0);
                    // Get last IP.
                    ulong startIpLast = BitConverter.ToUInt32(ipEnd.GetAddressBytes().Reverse().ToArray(), 0);

                    // Run through all IPs.
                    for (var startIpValue = startIpFirst; startIpValue <= startIpLast; startIpValue++)
                    {
                        // Convert current IP to proper network bytes order and send the targeted probe request.
                        CreateAndSendProbe(command, new IPAddress(BitConverter.GetBytes((uint)startIpValue).Reverse().ToArray()).ToString());
                    }

                    // This path sends no completion event itself; completion comes later from the
                    // timer that OnProbeCompleted starts.
                    return;
                }
            }

            // If we are here then something went wrong and we need to send Discovery Event back.
            var evnt = new OnDiscoveryEvent
            {
                DiscoveryEventType = DiscoveryEventType.DiscoveryCompleted
            };

            // Send completion event back.
            m_comAdapter.SendBackDiscoveryEvent(Guid.Empty, evnt);
        }

        /// <summary>
        /// Sets discovery specific configuration.
        /// </summary>
        /// <param name="unitGuid">Target Guid. Should be driver's GUID</param>
        /// <param name="setConfigParams">Configuration information.</param>
        /// <param name="responseMsg">Response message for response execution.</param>
        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            // The configuration passed in is ignored; the call only reports OK.
            responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
            yield break;
        }

        /// <summary>
        /// Called when new device is found.
        /// </summary>
        protected void OnDeviceFound(OnDiscoveryEvent e)
        {
            // Events that probes raise after Dispose are dropped.
            if (m_disposed)
                return;

            // When OnlyRelevantManufacturer is configured, a device is ignored unless it reports
            // exactly that manufacturer (ordinal, case-sensitive). A missing or empty manufacturer
            // also drops the device.
            if (!string.IsNullOrEmpty(DiscoveryConfiguration.OnlyRelevantManufacturer))
            {
                if (!e.Params.TryGetValue(ParameterType.DeviceManufacturer, out string manufacturer) || string.IsNullOrEmpty(manufacturer) || !manufacturer.Equals(DiscoveryConfiguration.OnlyRelevantManufacturer))
                    return;
            }

            // Any exception while registering, reporting or scheduling is swallowed, and the
            // device is then not queried further.
            try
            {
                // Start process to get more caps
                // Patch capabilities with OnvifCaps
                m_unitDictionary.Add(e.EntityGuid, e.Params);
                // The device is first reported with the probe's own parameters under its entity
                // GUID, before any ONVIF query. The enriched report follows later from
                // GetDiscoveryCapsInContext.
                m_comAdapter.SendBackDiscoveryEvent(e.EntityGuid, e);

                // Add a causality and add handling for component resiliency
                CcrHelpers.AddRootCausality(GetRootCausalityDescription(e), m_dispatcherQueue);

                // The root causality added just above is removed by name in GetDiscoveryCaps when
                // the query ends, so the description built from the entity GUID must be the same
                // in both places.
                Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => GetDiscoveryCaps(e)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called when probe is completed.
        /// </summary>
        protected void OnProbeCompleted(DiscoveryProbe probe)
        {
            // Completions that arrive after Dispose are dropped.
            if (m_disposed)
                return;

            try
            {
                // Unregister events
                probe.ProbeCompleted -= OnProbeCompleted;
                probe.DeviceFound -= OnDeviceFound;

                // The probe is disposed here but stays in m_discoveryProbes until StopDiscovery or
                // Dispose clears the list.
                probe.Dispose();

                // Each completed probe restarts the one-minute wait, because setting Interval on a
                // running System.Timers.Timer also restarts its count. For example, a probe
                // completing at t=0 makes the timer due at 60 s. A device query starting at t=5
                // moves it to 25 s, and another probe completing at t=10 moves it back to 70 s.
                m_discoveryCompletedTimer.Interval = ONE_MINUTE;
                m_discoveryCompletedTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called when Unit Caps are received.
        /// </summary>
        private void OnUnitCapsReceivedAndDiscoveryFinished(object sender, ElapsedEventArgs eventArgs)
        {
            // The timer is stopped first so that it does not fire again every interval.
            try
            {
                // No need to cleanup more caps
                m_discoveryCompletedTimer.Stop();

                // Only send the discovery completion message if the stop flag has not been set
                if (!m_discoveryStopFlag)
                {
                    // The event is sent with an empty GUID because it concerns the whole discovery
                    // run, not a single unit.
                    OnDiscoveryEvent evnt = new OnDiscoveryEvent();
                    evnt.DiscoveryEventType = DiscoveryEventType.DiscoveryCompleted;
                    m_comAdapter.SendBackDiscoveryEvent(Guid.Empty, evnt);
                }
                // Once the flag is set, later firings in the same run send no second
                // DiscoveryCompleted until StartDiscovery clears it.
                m_discoveryStopFlag = true;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Causality names include the entity GUID in braces ("B") format, so each device gets its
        /// own pair. GetDiscoveryCaps removes both by these exact strings.
        /// </summary>
        protected static string GetRootCausalityDescription(OnDiscoveryEvent evt)
        {
            return "Discovery Root Causality for " + evt.EntityGuid.ToString("B");
        }

        private static string GetInnerCausalityDescription(OnDiscoveryEvent evt)
        {
            return "Discovery Inner Causality for " + evt.EntityGuid.ToString("B");
        }

        //! Method should be overridden in derived classes if needed
        protected virtual uint GetDriverGuidDisambiguator()
        {
            // ONVIF discovery driver's disambiguator number is 7

            return 7;
        }

        /// <summary>
        /// Returns the directory of the assembly holding the method that called this one; Init uses
        /// it to locate the configuration file.
        /// </summary>
        protected string GetCallingAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        }

        /// <summary>
        /// Wraps one device's query in an inner causality whose exception port collects failures
        /// from the nested tasks. Afterwards it removes both the inner and the root causality, so
        /// they do not build up per device.
        /// </summary>
        protected IEnumerator<ITask> GetDiscoveryCaps(OnDiscoveryEvent discoveryEvent)
        {
            Port<Exception> exPort;
            CcrHelpers.AddInnerCausality(GetInnerCausalityDescription(discoveryEvent), out exPort);

            yield return new SafeIterativeTask(() => GetDiscoveryCapsInContext(discoveryEvent));

            Exception rootException;
            // Test takes an exception only if one is queued. The trace text built from it stays
            // local, and the flow reaches the cleanup either way.
            if (exPort.Test(out rootException) && rootException != null)
            {
                var trace = new StackTrace(rootException, true);
                string exceptionDescription = GetInnerCausalityDescription(discoveryEvent) +
                    "\n\n Root Exception: \n" + rootException.Message + "\n\n StackTrace: \n" + trace;
            }

            // The inner causality is removed before the root one, the reverse of the order in
            // which they were created.
            Dispatcher.RemoveCausality(GetInnerCausalityDescription(discoveryEvent));
            Dispatcher.RemoveCausality(GetRootCausalityDescription(discoveryEvent));

            yield break;
        }

        /// <summary>
        /// Connects to one discovered device with the credentials carried in its discovery event
        /// and fetches its capabilities through GetDiscoveryCapabilities. It then either reports
        /// the device again with merged parameters under the response's unit GUID, sends the event
        /// through SendUnitRemoveEvent, or stops without sending anything.
        /// </summary>
        private IEnumerator<ITask> GetDiscoveryCapsInContext(OnDiscoveryEvent discoveryEvent)
        {
            // The control port goes through uint.Parse, so a non-numeric or negative value throws
            // here.
            var connectParams = new OnvifConnectParams
            {
                IPv4 = discoveryEvent.Params[ParameterType.DeviceDiscoverIpAddress].Value,
                ControlPort = uint.Parse(discoveryEvent.Params[ParameterType.DeviceDiscoverControlPort].Value),
                ModelName = m_defaultProductType,
                UserName = discoveryEvent.Params[ParameterType.DeviceDiscoverLogin].Value,
                Password = discoveryEvent.Params[ParameterType.DeviceDiscoverPassword].Value,
                AuthMethod = AuthenticationMethod.UsernameToken
            };

            // Restarting with twenty seconds pushes the completion event back while devices are
            // still being queried; each new device resets the countdown again.
            m_discoveryCompletedTimer.Stop();
            m_discoveryCompletedTimer.Interval = TWENTY_SECONDS;
            m_discoveryCompletedTimer.Start();

            // The response message starts with the device's entity GUID. GetDiscoveryCapabilities
            // fills its status and replaces its parameters with the capabilities it collected.
            var getCapsResponseMsg = new ResponseMsg(discoveryEvent.EntityGuid, new OnGetCapabilitiesParams());

            yield return new SafeIterativeTask(() => GetDiscoveryCapabilities(connectParams, getCapsResponseMsg));

            if (!getCapsResponseMsg.IsOk())
            {
                // After a failed query, the unit is removed only when
                // m_removeUnitOnConnectionError is set and no manufacturer filter is configured.
                // Otherwise the device keeps only its first, unenriched report.
                if (m_removeUnitOnConnectionError && string.IsNullOrEmpty(DiscoveryConfiguration.OnlyRelevantManufacturer))
                {
                    SendUnitRemoveEvent(discoveryEvent, getCapsResponseMsg.UnitGuid);
                }
                yield break;
            }

            // The "as" cast gives null when the parameters are not OnGetCapabilitiesParams, and in
            // that case nothing more is sent.
            EntityCaps unitCaps = (getCapsResponseMsg.ResponseParams as OnGetCapabilitiesParams)?.UnitCaps;
            if (unitCaps != null)
            {
                // When m_manufacturerName is set, the reported manufacturer must contain it as a
                // case-sensitive substring. For example, "Cam" matches "Cam Systems", and the
                // stored value is then normalised to "Cam". A mismatch or a missing value sends
                // the event through SendUnitRemoveEvent instead.
                if (!string.IsNullOrEmpty(m_manufacturerName))
                {
                    if (unitCaps.Params.TryGetValue(ParameterType.DeviceManufacturer, out string manufacturer) && !string.IsNullOrEmpty(manufacturer) && manufacturer.Contains(m_manufacturerName))
                    {
                        discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceManufacturer, m_manufacturerName);
                    }
                    else
                    {
                        SendUnitRemoveEvent(discoveryEvent, getCapsResponseMsg.UnitGuid);
                        yield break;
                    }
                }
                else
                {
                    // Without m_manufacturerName, the manufacturer is overwritten with "ONVIF"
                    // whatever the device reported.
                    discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceManufacturer, "ONVIF");
                }

                if (unitCaps.Params.Contains(ParameterType.DeviceSoftwareVersion))
                {
                    // The firmware version, stored as DeviceSoftwareVersion by
                    // GetDiscoveryCapabilities, is published as DeviceFirmwareVersion.
                    discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceFirmwareVersion, unitCaps.Params[ParameterType.DeviceSoftwareVersion].Value);
                }

                if (unitCaps.Params.Contains(ParameterType.DeviceFirmwareUpdateAvailable))
                {
                    // Only the presence of the parameter is checked; its value is not read.
                    discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceFirmwareUpdateAvailable, true);
                }

                if (unitCaps.Params.Contains(ParameterType.DeviceName))
                {
                    discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceName, unitCaps.Params[ParameterType.DeviceName].Value);
                }

                // These three flags are set to true for every device that returns capabilities.
                discoveryEvent.Params.UpdateOrAdd(ParameterType.IsAnalytic, true);
                discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceSupportsNaturalSort, true);
                discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceIsFirmwareUpgradeSupported, true);

                // CorrespondingUnitGuid links this report to the first one made under the entity
                // GUID, while HardwareId and the send GUID carry the response's unit GUID.
                discoveryEvent.Params.UpdateOrAdd(ParameterType.CorrespondingUnitGuid, discoveryEvent.EntityGuid.ToString("B"));
                discoveryEvent.Params.UpdateOrAdd(ParameterType.HardwareId, getCapsResponseMsg.UnitGuid.ToString("B"));
                discoveryEvent.Params.UpdateOrAdd(ParameterType.DeviceProductType, m_defaultProductType);

                m_comAdapter.SendBackDiscoveryEvent(getCapsResponseMsg.UnitGuid, discoveryEvent);
            }
        }

        /// <summary>
        /// Opens the ONVIF connection, then runs GetDeviceInformation, GetCapabilities and
        /// GetServices in turn on the device service, and then the audio queries on the media
        /// service. Results go into a fresh OnGetCapabilitiesParams, which replaces responseMsg's
        /// parameters at the end.
        /// </summary>
        private IEnumerator<ITask> GetDiscoveryCapabilities(OnvifConnectParams connectParams, ResponseMsg responseMsg)
        {
            NetworkInterface[] networkInterfaces = null;
            // The interface list from EstablishConnection is captured, but only the status in
            // responseMsg decides whether to continue.
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, connectParams, responseMsg, delegate (NetworkInterface[] results) { networkInterfaces = results; }));

            // A failed connection leaves responseMsg with the failure and its original parameters,
            // and no capabilities are produced.
            if (!responseMsg.IsOk()) yield break;

            var par = new OnGetCapabilitiesParams();

            Capabilities capabilities = null;
            bool isFirmwareUpgradeSupported = false;
            using (var port = new DeviceClientCcr(m_dispatcherQueue, connectParams, OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams)))
            {
                // A fault from device information or capabilities is recorded in responseMsg, but
                // the later queries still run.
                yield return Arbiter.Choice(port.GetDeviceInformationCcr(new GetDeviceInformation()), delegate (GetDeviceInformationResponse result)
                {
                    if (result != null)
                    {
                        par.UnitCaps.Params.UpdateOrAdd(ParameterType.DeviceSoftwareVersion, result.FirmwareVersion);
                        par.UnitCaps.Params.UpdateOrAdd(ParameterType.DeviceManufacturer, result.Manufacturer);
                    }
                }, delegate (Exception exception) { SoapFaultHelper.HandleServiceException(responseMsg, exception); });

                // All categories are requested, but only the media service address is read from
                // the result later.
                yield return Arbiter.Choice(port.GetCapabilitiesCcr(new[] { CapabilityCategory.All }), delegate (GetCapabilitiesResponse result)
                {
                    capabilities = result?.Capabilities;
                }, delegate (Exception exception) { SoapFaultHelper.HandleServiceException(responseMsg, exception); });

                Service[] services = null;
                // Faults here go to the empty handler, so a device that fails GetServices simply
                // reports no firmware-upgrade support.
                yield return Arbiter.Choice(port.GetServicesCcr(new GetServices { IncludeCapability = false }),
                    delegate (Service[] result)
                    {
                        services = result;
                    }, CcrServiceBase.EmptyHandler);

                if (services != null)
                {
                    // Picks the device-management service entry that carries capabilities,
                    // comparing the namespace case-insensitively. If none is found, the service is
                    // null and IsFirmwareUpgradeSupported returns false.
                    var service = services.FirstOrDefault(s => string.Compare(s.Namespace, "http://www.onvif.org/ver10/device/wsdl", StringComparison.InvariantCultureIgnoreCase) == 0 && s.Capabilities != null);
                    isFirmwareUpgradeSupported = IsFirmwareUpgradeSupported(service);
                }
            }

            // Get Audio capabilities
            AudioEncoderConfigurationOptions audioEncoderConfigurationOptions = null;
            bool isAudioSupportedByUnit = false;

            // Audio is considered only when the device advertises a media service address; the
            // encoder options then decide.
            if (capabilities?.Media?.XAddr != null)
            {
                isAudioSupportedByUnit = true;
            }

            List<AudioSource> audioSources = null;
            List<AudioSourceConfiguration> audioSourceConfigurations = null;
            List<AudioEncoderConfiguration> audioEncoderConfigurations = null;
            if (isAudioSupportedByUnit)
            {
                using (var mediaClientCcr = new MediaClientCcr(m_dispatcherQueue, connectParams, capabilities.Media.XAddr))
                {
                    // Faults from the audio queries are passed to this separate message rather
                    // than to responseMsg.
                    var audioResponseMsg = new ResponseMsg(Guid.Empty, responseMsg.ResponseParams);

                    yield return Arbiter.Choice(mediaClientCcr.GetAudioEncoderConfigurationOptionsCcr(new GetAudioEncoderConfigurationOptions()), delegate (GetAudioEncoderConfigurationOptionsResponse result)
                    {
                        audioEncoderConfigurationOptions = result?.Options;
                    },
                    delegate (Exception exception)
                    {
                        SoapFaultHelper.HandleServiceException(audioResponseMsg, exception);
                    });

                    // Device supports audio only if it supports G711 or AAC.
                    if (audioEncoderConfigurationOptions == null || !audioEncoderConfigurationOptions.Options.Any(option => (option != null) && (option.Encoding == AudioEncoding.G711 || option.Encoding == AudioEncoding.AAC)))
                    {
                        // For example, options that list only G726 switch audio off, and so do
                        // missing options.
                        isAudioSupportedByUnit = false;
                    }

                    // Audio Outputs
                    // According to the documentation if a device supports the  recording of environment audio either
                    // the audio input or alternatively the video input shall be reported as audio source.
                    if (isAudioSupportedByUnit)
                    {
                        // The three lists are fetched only while audio counts as supported. A
                        // failed call leaves its list null, which counts as zero below.
                        yield return Arbiter.Choice(mediaClientCcr.GetAudioSourcesCcr(new GetAudioSources()), delegate(AudioSource[] result)
                        {
                            audioSources = result != null ? result.ToList() : null;
                        },
                        delegate(Exception exception)
                        {
                            SoapFaultHelper.HandleServiceException(audioResponseMsg, exception);
                        });

                        yield return Arbiter.Choice(mediaClientCcr.GetAudioSourceConfigurationsCcr(new GetAudioSourceConfigurations()), delegate(AudioSourceConfiguration[] result)
                        {
                            audioSourceConfigurations = result != null ? result.ToList() : null;
                        },
                        delegate(Exception exception)
                        {
                            SoapFaultHelper.HandleServiceException(audioResponseMsg, exception);
                        });

                        yield return Arbiter.Choice(mediaClientCcr.GetAudioEncoderConfigurationsCcr(new GetAudioEncoderConfigurations()), delegate(AudioEncoderConfiguration[] result)
                        {
                            audioEncoderConfigurations = result != null ? result.ToList() : null;
                        },
                        delegate(Exception exception)
                        {
                            SoapFaultHelper.HandleServiceException(audioResponseMsg, exception);
                        });
                    }
                }
            }

            // Update unit caps with firmware upgrade information
            par.UnitCaps.Params.UpdateOrAdd(ParameterType.DeviceIsFirmwareUpgradeSupported, isFirmwareUpgradeSupported);

            // Audio over HTTP information
            par.UnitCaps.Params.UpdateOrAdd(ParameterType.IsAudioSupportedByUnit, isAudioSupportedByUnit);

            // Audio input support takes the same value as audio support.
            par.UnitCaps.Params.UpdateOrAdd(ParameterType.IsAudioInputSupportedByUnit, isAudioSupportedByUnit);
            // The counts come from the lists; for example, two sources and one source
            // configuration give 2 and 1. Skipped or failed calls give 0.
            par.UnitCaps.Params.UpdateOrAdd(ParameterType.UnitSupportedAudioSourcesCount, audioSources != null ? audioSources.Count : 0);
            par.UnitCaps.Params.UpdateOrAdd(ParameterType.UnitSupportedAudioSourcesConfigurationCount, audioSourceConfigurations != null ? audioSourceConfigurations.Count : 0);

            // Complete responseMsg
            responseMsg.ResponseParams = par;

            yield break;
        }

        /// <summary>
        /// Reads the HttpFirmwareUpgrade attribute from the capability XML of the device service
        /// entry; a null entry gives false.
        /// </summary>
        private bool IsFirmwareUpgradeSupported(Service service)
        {
            if (service == null)
            {
                return false;
            }

            bool result = false;

            XmlAttribute httpFirmwareUpgradeAttribute = null;
            // Go thru all the system capabilities and look for HttpFirmwareUpgrade attribute
            foreach (XmlNode node in service.Capabilities.Any.ChildNodes)
            {
                // Elements are matched by local name only, so a namespace prefix does not matter.
                // A System element without the attribute does not stop the search.
                if (node.LocalName.Equals("System") && node.Attributes != null)
                {
                    httpFirmwareUpgradeAttribute = node.Attributes["HttpFirmwareUpgrade"];
                    if (httpFirmwareUpgradeAttribute != null)
                    {
                        break;
                    }
                }
            }

            if (httpFirmwareUpgradeAttribute != null)
            {
                // Only "true" in any letter case, or "1", count as supported. For example,
                // HttpFirmwareUpgrade="TRUE" gives true, while "false", "0" or a missing attribute
                // give false.
                if (httpFirmwareUpgradeAttribute.Value.Equals("true", StringComparison.InvariantCultureIgnoreCase) ||
                    httpFirmwareUpgradeAttribute.Value.Equals("1"))

                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Tags the event with its original entity GUID and sends it under unitGuid. It serves both
        /// the connection-failure path and the manufacturer-mismatch path.
        /// </summary>
        private void SendUnitRemoveEvent(OnDiscoveryEvent discoveryEvent, Guid unitGuid)
        {
            discoveryEvent.Params.UpdateOrAdd(ParameterType.CorrespondingUnitGuid, discoveryEvent.EntityGuid.ToString("B"));
            m_comAdapter.SendBackDiscoveryEvent(unitGuid, discoveryEvent);
        }

        /// <summary>
        /// Connects with the credentials in the command and asks the device to reboot. On success,
        /// responseMsg stays as EstablishConnection left it; a fault is recorded into it.
        /// </summary>
        private IEnumerator<ITask> RebootUnit(DiscoveryCommand command, ResponseMsg responseMsg)
        {
            OnvifConnectParams connectParams = new OnvifConnectParams
            {
                IPv4 = command.Params[ParameterType.DeviceDiscoverIpAddress].Value,
                ControlPort = uint.Parse(command.Params[ParameterType.DeviceDiscoverControlPort].Value),
                ModelName = m_defaultProductType,
                UserName = command.Params[ParameterType.DeviceDiscoverLogin].Value,
                Password = command.Params[ParameterType.DeviceDiscoverPassword].Value,
                AuthMethod = AuthenticationMethod.UsernameToken
            };

            // The interface list is not needed here, so it is discarded.
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, connectParams, responseMsg, CcrServiceBase.EmptyHandler<NetworkInterface[]>));

            if (!responseMsg.IsOk()) yield break;

            using (var deviceClientCcr = new DeviceClientCcr(m_dispatcherQueue, connectParams, OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams)))
            {
                yield return Arbiter.Choice(deviceClientCcr.SystemRebootCcr(new SystemReboot()), delegate (SystemRebootResponse result)
                {
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
            }
        }

        /// <summary>
        /// Switches the first usable interface to a static setup. DHCP is turned off and, if
        /// DeviceIPAddress is given, one manual address replaces the old list while keeping the
        /// current prefix length.
        /// </summary>
        private IEnumerator<ITask> ChangeIP(DiscoveryCommand command, ResponseMsg responseMsg)
        {
            OnvifConnectParams connectParams = new OnvifConnectParams
            {
                IPv4 = command.Params[ParameterType.DeviceDiscoverIpAddress].Value,
                ControlPort = uint.Parse(command.Params[ParameterType.DeviceDiscoverControlPort].Value),
                ModelName = m_defaultProductType,
                UserName = command.Params[ParameterType.DeviceDiscoverLogin].Value,
                Password = command.Params[ParameterType.DeviceDiscoverPassword].Value,
                AuthMethod = AuthenticationMethod.UsernameToken
            };

            NetworkInterface currentNetworkInterface = null;
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, connectParams, responseMsg,
                                                                                     delegate (NetworkInterface[] results) 
                                                                                     { 
                                                                                         // The first enabled interface with an IPv4
                                                                                         // configuration is chosen; null interfaces and those
                                                                                         // without IPv4 configuration are skipped.
                                                                                         if (results != null && results.Count() > 0)
                                                                                         {
                                                                                             currentNetworkInterface = results.FirstOrDefault(nic => nic != null &&
                                                                                                                                                     nic.Enabled &&
                                                                                                                                                     nic.IPv4 != null &&
                                                                                                                                                     nic.IPv4.Config != null);
                                                                                         }
                                                                                     }));

            if (!responseMsg.IsOk()) yield break;

            if (currentNetworkInterface == null)
            {
                // With no usable interface, the status becomes UnknownError and no change is sent
                // to the device.
                responseMsg.ResponseParams.StatusCode = StatusCode.UnknownError;
                yield break;
            }

            using (var deviceClientCcr = new DeviceClientCcr(m_dispatcherQueue, connectParams, OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams)))
            {
                NetworkGateway gateway = null;
                // The default gateway is read. A fault is recorded in responseMsg, but the update
                // still goes ahead.
                yield return Arbiter.Choice(deviceClientCcr.GetNetworkDefaultGatewayCcr(new GetNetworkDefaultGateway()), delegate (GetNetworkDefaultGatewayResponse result)
                {
                    gateway = result?.NetworkGateway;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

                // The address in use (DHCP's while DHCP is on, else the first manual one) gives the
                // prefix length that a new manual address keeps.
                PrefixedIPv4Address currentAddress = currentNetworkInterface.IPv4.Config.DHCP ? currentNetworkInterface.IPv4.Config.FromDHCP : currentNetworkInterface.IPv4.Config.Manual?.FirstOrDefault();

                // This must come after currentAddress is read; clearing DHCP first would make the
                // line above take the manual list instead of the DHCP address.
                currentNetworkInterface.IPv4.Config.DHCP = false;
                // The initial pair only supplies the key; TryGetValue overwrites it with the
                // command's value when there is one.
                var manualIpParameter = new ParamValuePair(ParameterType.DeviceIPAddress, true);
                if (command.Params.TryGetValue(manualIpParameter.ParamEnum, out manualIpParameter))
                {
                    if (!string.IsNullOrEmpty(manualIpParameter.Value))
                    {
                        currentNetworkInterface.IPv4.Config.Manual = new PrefixedIPv4Address[1];
                        currentNetworkInterface.IPv4.Config.Manual[0] = new PrefixedIPv4Address()
                        {
                            Address = manualIpParameter.Value,
                            // 8 when the camera reports no address in use.
                            PrefixLength = currentAddress?.PrefixLength ?? 8
                        };
                    }
                }

                bool rebootNeeded = false;
                // DHCPSpecified must be true for the XML serializer to emit the DHCP element;
                // otherwise the false value would not reach the device.
                yield return Arbiter.Choice(deviceClientCcr.SetNetworkInterfacesCcr(new SetNetworkInterfaces { InterfaceToken = currentNetworkInterface.token, NetworkInterface = new NetworkInterfaceSetConfiguration { IPv4 = new IPv4NetworkInterfaceSetConfiguration { DHCP = currentNetworkInterface.IPv4.Config.DHCP, DHCPSpecified = true, Manual = currentNetworkInterface.IPv4.Config.Manual } } }), delegate (SetNetworkInterfacesResponse result)
                {
                    // A null response counts as no reboot needed.
                    rebootNeeded = result != null && result.RebootNeeded;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
            }
        }
    }
}
