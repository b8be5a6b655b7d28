using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using IPAddress = System.Net.IPAddress;
using System.ServiceModel;

using Cameras.Common;
// ReSharper disable once RedundantUsingDirective
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;

using OnvifCommon;

using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.DeviceIO;
using ONVIFCommunicationLayer.Imaging;
using ONVIFCommunicationLayer.Replay;
using ONVIFCommunicationLayer.Search;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFProfileG.Playback;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesLatest.DeviceIO;
using OnvifServicesLatest.Imaging;
using OnvifServicesLatest.Media;

using ONVIFUnitDriver.CapabilitiesHelpers;
using ONVIFUnitDriver.Events;
using ONVIFUnitDriver.Imaging;
using ONVIFUnitDriver.MediaClient;
using ONVIFUnitDriver.Ptz;

using UnitDriverBase;

using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    public partial class OnvifUnit : AbstractUnit, IProfileGCallbacks
    {
        protected Dictionary<string, OnvifLensControl> m_lensControl = new Dictionary<string, OnvifLensControl>();
        protected Dictionary<string, OnvifImagingControl> m_imagingControls = new Dictionary<string, OnvifImagingControl>();
        protected Dictionary<string, IOnvifPtz> m_ptz = new Dictionary<string, IOnvifPtz>();

        private DeviceClientCcr m_deviceService;
        protected IMediaClient m_mediaClient;
        protected ImagingPortClientCcr m_imagingService;
        private SearchPortClientCcr m_searchService;
        private ReplayPortClientCcr m_replayService;
        private string m_eventsServiceXAddr;
        private DeviceIOPortClientCcr m_deviceIOService;
        private string m_ptzServiceXAddr;

        private NetworkInterface m_networkInterface;
        protected OnvifEventParser m_eventParser;
        private OnvifPullPointEventManager m_pullPointManager;
        private OnvifUnitPlayback m_unitPlayback;
        private bool m_isDisposed;

        private readonly Dictionary<string, string> m_manufacturers = new Dictionary<string, string>
        {
            { "000f7c", "ACTi Corporation" },
            { "001885", "Avigilon" },
            { "00407f", "FLIR Systems" },
            { "0002d1", "VIVOTEK" }
        };

        private readonly HashSet<string> m_restrictedUnitsOUIs = new HashSet<string>
        {
            "2857be", "4419b6", "54c415", "a41437", "bcad28", "c056e3", "c42f90", "e60d08", "e4c2d1", "f898b9", "bc9c31", "b27032"
        };

        public const string FirstAddFeatureSetTagMedia2 = "onvif media2";

        public OnvifUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
            // The hardcoded authentication scheme applies only to this exact type. Derived drivers
            // keep the base class behaviour.
            if (GetType() == typeof(OnvifUnit))
            {
                m_isAuthSchemeHardcoded = true;
            }

            string deviceServiceListeningAddress = OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams);

            m_deviceService = new DeviceClientCcr(m_dispatcherQueue, connectParams as OnvifConnectParams, deviceServiceListeningAddress);
        }

        #region IDisposable implementation

        /// <summary>
        /// Destructor that ensures resources are released.
        /// </summary>
        /// <param name="disposing">Flag for whether we are disposing (as opposed to being called from the GC finalizer thread).</param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless, while the base Dispose is still
            // called every time. The media, imaging and other clients are replaced without
            // disposing the old ones when capabilities are queried again.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_deviceService != null)
                    {
                        m_deviceService.Dispose();
                    }

                    if (m_mediaClient != null)
                    {
                        m_mediaClient.Dispose();
                    }

                    if (m_imagingService != null)
                    {
                        m_imagingService.Dispose();
                    }

                    if (m_searchService != null)
                    {
                        m_searchService.Dispose();
                    }

                    if (m_replayService != null)
                    {
                        m_replayService.Dispose();
                    }

                    if (m_ptz != null)
                    {
                        foreach (IOnvifPtz service in m_ptz.Values)
                        {
                            service.Dispose();
                        }
                    }

                    if (m_deviceIOService != null)
                    {
                        m_deviceIOService.Dispose();
                    }

                    if (m_pullPointManager != null)
                    {
                        m_pullPointManager.Dispose();
                    }
                }

                // Indicate that the instance has been disposed. Will do when/if we need finalizing here.
                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            DeviceServiceAvailability deviceServiceAvailability = new DeviceServiceAvailability();
            yield return Arbiter.Choice(m_deviceService.GetServiceCapabilities(deviceServiceAvailability), delegate(bool _) { },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            RetrievedCapabilities retrievedCapabilities = new RetrievedCapabilities();

            // Get only if relevant.
            if (deviceServiceAvailability.CanSupport)
            {
                CapabilitiesParsingHelpers.ParseDeviceServiceCapabilities(deviceServiceAvailability, retrievedCapabilities);
            }

            // Service clients are created only on an OK response. After a failed
            // device-capabilities call, every service-dependent step below finds null clients or
            // addresses and skips its work.
            if (responseMsg.IsOk())
            {
                ProcessRetrievedCapabilities(retrievedCapabilities);
            }

            // Consider doing asynchronously.
            yield return new SafeIterativeTask(() => GetNetworkSettingsCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetGeneralCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetInputPinCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetOutputPinCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetHardwareMotionDetectionCaps(responseMsg));

            // CreateMediaClient runs only after a successful device-capabilities parse that lists
            // a media service. If that step fails or lists none, m_mediaClient stays null and the
            // media calls below are skipped after this assert.
            Trace.Assert(m_mediaClient != null, "m_mediaClient should not be null.");

            RetrievedMediaCapabilities mediaCapabilities = new RetrievedMediaCapabilities();

            // Both media versions make the same call. The switch exists only so an unknown API
            // version is reported by Trace.Fail, and then capabilities are simply not merged.
            if (m_mediaClient != null)
            switch (m_mediaClient.ApiVersion)
            {
                case MediaApiVersion.Media1:
                    yield return new SafeIterativeTask(() => m_mediaClient.GetServiceCapabilities(mediaCapabilities));
                    break;

                case MediaApiVersion.Media2:
                    yield return new SafeIterativeTask(() => m_mediaClient.GetServiceCapabilities(mediaCapabilities));
                    break;

                default:
                    Trace.Fail(String.Format("Dont' know what method to call to get capabilities from medai API version {0}", m_mediaClient.ApiVersion));
                    break;
            }

            // Media capabilities are merged only when the overall response is still OK. A failure
            // in any earlier step therefore also drops the media support results.
            if (responseMsg.IsOk() && mediaCapabilities.Count > 0)
            {
                // Update the overall capabilities configuration.
                m_capsBuilder.Configuration.MergeMediaCapabilities(mediaCapabilities);
                m_capsBuilder.Configuration.UpdateNegativeSupportCheck(ParameterType.PRIVACY_MASK_SUPPORTED, mediaCapabilities);
                m_capsBuilder.Configuration.UpdateNegativeSupportCheck(ParameterType.OSD_SUPPORTED, mediaCapabilities);
            }
            
            // The video encoders come from the media profiles (a step of the GetCapabilitiesIterator
            // piece, which is left out of the build), before the steps that read them.
            if (m_mediaClient != null)
                yield return new SafeIterativeTask(() => m_mediaClient.GetVideoStreamSpecificCaps(responseMsg));

            yield return new SafeIterativeTask(() => GetEventCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetImagingCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetPtzCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetPlaybackCaps());
            yield return new SafeIterativeTask(() => GetDriverSpecificCaps(responseMsg));

            // Built once every step has run, as the GetCapabilitiesIterator piece ends.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid, EntityCapsBuilder.GuidScheme.DeviceEndpoint, m_connectParams);
        }

        /// <summary>
        /// The service addresses are matched on exact namespace strings. A unit that advertises a
        /// service under another namespace version is treated as not offering it.
        /// </summary>
        private void ProcessRetrievedCapabilities(RetrievedCapabilities retrievedCapabilities)
        {
            string serviceXAddr;
            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver10/events/wsdl", out serviceXAddr))
            {
                m_eventsServiceXAddr = serviceXAddr;
            }

            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver20/imaging/wsdl", out serviceXAddr))
            {
                m_imagingService = new ImagingPortClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, serviceXAddr);
            }

            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver10/deviceIO/wsdl", out serviceXAddr))
            {
                m_deviceIOService = new DeviceIOPortClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, serviceXAddr);
            }

            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver10/replay/wsdl", out serviceXAddr))
            {
                m_replayService = new ReplayPortClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, serviceXAddr);
            }

            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver10/search/wsdl", out serviceXAddr))
            {
                m_searchService = new SearchPortClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, serviceXAddr);
            }

            if (retrievedCapabilities.XAddresses.TryGetValue("http://www.onvif.org/ver20/ptz/wsdl", out serviceXAddr))
            {
                m_ptzServiceXAddr = serviceXAddr;
            }

            ParamValuePair requestResponseCapability;
            if (retrievedCapabilities.Capabilities.TryGetValue(ParameterType.ONVIF_TRACK_MIDDLEWARE_ID, out requestResponseCapability))
            {
                bool supportsMiddlewareId = false;
                if (requestResponseCapability.TryGetBoolValue(ref supportsMiddlewareId))
                {
                    m_capsBuilder.Configuration.UpdateNegativeSupportCheck(ParameterType.ONVIF_TRACK_MIDDLEWARE_ID, ref supportsMiddlewareId, false);
                }
            }

            if (retrievedCapabilities.InternalCapabilities.TryGetValue(ParameterType.ONVIF_DEPRECATED_POINT_OF_FOCUS_CAPABILITY, out requestResponseCapability))
            {
                bool supportsPOF = false;
                if (requestResponseCapability.TryGetBoolValue(ref supportsPOF))
                {
                    m_capsBuilder.Configuration.UpdateNegativeSupportCheck(ParameterType.ONVIF_DEPRECATED_POINT_OF_FOCUS_CAPABILITY, ref supportsPOF, true);
                }
            }

            SetNumberOfDigitalIOs(retrievedCapabilities.NumberOfInstances);
            SetAuxiliaryCommands(retrievedCapabilities.AuxiliaryCommands);
            // The media client is built last, after internal capabilities from the parse are
            // available in m_capsBuilder, because Media2 selection reads them.
            CreateMediaClient(retrievedCapabilities);
        }

        protected virtual void CreateMediaClient(RetrievedCapabilities retrievedCapabilities)
        {
            if (retrievedCapabilities.SupportedMediaServices.Any())
            {
                object mediaCapabilities2Obj;
                retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver20/media/wsdl", out mediaCapabilities2Obj);

                object mediaCapabilitiesObj;
                retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver10/media/wsdl", out mediaCapabilitiesObj);

                bool supportsMedia2 = false;

                // check media2.
                ParamValuePair requestResponseCapability;
                // supportsMedia2 stays false unless the internal capability is present and holds a
                // boolean. A missing capability therefore means the Media2 path is taken only when
                // no Media1 service exists.
                if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.ONVIF_MEDIA2_SERVICE, out requestResponseCapability))
                {
                    // Curiously enough, this capability check can return true while device raises errors on calls to II.4 operations.
                    // This is the reason why there is a following check on 'FirstAddFeatureSet'.
                    requestResponseCapability.TryGetBoolValue(ref supportsMedia2);
                }

                // Media2 services are enabled when 'FirstAddFeatureSet' is not defined or explicitly contains 'onvif media2' (e.g. 'FirstAddFeatureSet=onvif media2'). This string can contain other features. However, some device (like Axis M1065-L) will raise errors if the extra parameter is omitted.
                bool isMedia2Activated = string.IsNullOrEmpty(m_connectParams.FirstAddFeatureSet) || m_connectParams.FirstAddFeatureSet.Contains(FirstAddFeatureSetTagMedia2);
                // Media2 is chosen when the unit lists a Media2 address and either reports Media2
                // and the connection allows it, or lists no Media1 service at all. Otherwise
                // Media1 is used, and if neither service is listed no media client is created.
                if (mediaCapabilities2Obj != null && ((supportsMedia2 && isMedia2Activated) || mediaCapabilitiesObj == null))
                {
                    // There are two possibilities for Media 1 vs Mdeia 2:
                    // 1) Unit truly supports both and Media 2 is explicitly switched on:
                    //  - supportsMedia2 is true
                    //  - isMedia2Activated is true
                    // 2) Unit supports Media2 only and this fact is not reported accurately:
                    //  - supportsMedia2 is false
                    //  - isMedia2Activated is false
                    //  - mediaCapabilitiesObj from GetServices == null

                    m_mediaClient = new Media2Client(m_unitGuid, m_capsBuilder, m_dispatcherQueue,
                                                      m_connectParams as OnvifConnectParams,
                                                      retrievedCapabilities.XAddresses["http://www.onvif.org/ver20/media/wsdl"],
                                                      mediaCapabilities2Obj as OnvifServicesLatest.Media2.Capabilities2,
                                                      KeepCurrentSessionTransactionAlive);
                }
                else if (mediaCapabilitiesObj != null)
                {
                    // Either Capabilities or CapabilitiesExtension are populated depending on which service has been invoked manually or via a GetCapabilities operation. While the former mode was introduced with Media 1 and keept for backward compatibility, the latter mode belongs to Media 2.
                    if (mediaCapabilitiesObj is OnvifServicesLatest.MediaCapabilities)
                    {
                        m_mediaClient = new Media1Client(m_unitGuid, m_capsBuilder, m_dispatcherQueue,
                            m_connectParams as OnvifConnectParams,
                            (OnvifServicesLatest.MediaCapabilities) mediaCapabilitiesObj,
                            KeepCurrentSessionTransactionAlive);
                    }
                    else
                    {
                        m_mediaClient = new Media1Client(m_unitGuid, m_capsBuilder, m_dispatcherQueue,
                                                      m_connectParams as OnvifConnectParams,
                                                      retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/media/wsdl"],
                                                      mediaCapabilitiesObj as OnvifServicesLatest.Media.Capabilities,
                                                      KeepCurrentSessionTransactionAlive);
                    }
                }
            }
        }

        /// <summary>
        /// Update capabilities with count of instances for entities which require them
        /// </summary>
        /// <param name="numberOfInstances"></param>
        private void SetNumberOfDigitalIOs(Dictionary<EntityType, int> numberOfInstances)
        {
            // A null or empty map leaves the default instance counts in place. An entity type
            // whose configuration is missing is silently skipped.
            if (numberOfInstances == null || !numberOfInstances.Any())
            {
                return;
            }
            int numberOfEnt;
            if (numberOfInstances.TryGetValue(EntityType.OutputPin, out numberOfEnt))
            {
                EntityCapsConfiguration entityCapsConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.OutputPin);
                if (entityCapsConfig != null)
                {
                    entityCapsConfig.NumberOfInstances = numberOfEnt;
                }
            }
            if (numberOfInstances.TryGetValue(EntityType.InputPin, out numberOfEnt))
            {
                EntityCapsConfiguration entityCapsConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);
                if (entityCapsConfig != null)
                {
                    entityCapsConfig.NumberOfInstances = numberOfEnt;
                }
            }
        }

        /// <summary>
        /// Update capabilities with device specific auxilary commands
        /// </summary>
        /// <param name="auxiliaryCommands"></param>
        private void SetAuxiliaryCommands(string[] auxiliaryCommands)
        {
            if (auxiliaryCommands==null)
            {
                return;
            }

            EntityCapsConfiguration entityCapsConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            // Commands are joined with ';'. For example, ["a","b"] gives "a;b", so a command that
            // itself contains ';' would be split by readers. This assumes a SOURCE entity
            // configuration exists.
            string aux = string.Join(";",auxiliaryCommands);
            entityCapsConfig.Capabilities.Add(new ParamValuePair(ParameterType.SOURCE_SUPPORTED_AUX_COMMANDS, aux));
        }

        private IEnumerator<ITask> GetNetworkSettingsCaps(ResponseMsg responseMsg)
        {
            // Explicitly check if we are running on top of IPv4/IPv6.
            DebugTrace.Info("ONVIF", m_unitGuid, "GetNetworkSettingsCaps: Entry.");
            // The connection's address family decides which interface is validated and which
            // gateway list is read below.
            yield return new SafeIterativeTask(() => m_connectParams.IsIPv4 ? ValidateIPv4Interface(responseMsg) : ValidateIPv6Interface(responseMsg));

            NetworkGateway gateway = null;
            yield return Arbiter.Choice(m_deviceService.GetNetworkDefaultGatewayCcr(new GetNetworkDefaultGateway()),
                delegate(GetNetworkDefaultGatewayResponse result)
                {
                    gateway = result?.NetworkGateway;
                },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // The first non-empty entry that parses as an IP address is used. Invalid or empty
            // entries are skipped.
            string commaSeparatedAddress = m_connectParams.IsIPv4 ? gateway?.IPv4Address?.FirstOrDefault(addr => !string.IsNullOrEmpty(addr) && IPAddress.TryParse(addr, out IPAddress _)) :
                                                                    gateway?.IPv6Address?.FirstOrDefault(addr => !string.IsNullOrEmpty(addr) && IPAddress.TryParse(addr, out IPAddress _));

            // If it can't get default gateway, hard-code to (IPv4, 0.0.0.0) or (IPv6, ::).
            if (!string.IsNullOrEmpty(commaSeparatedAddress))
            {
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_DEFAULT_GATEWAY, commaSeparatedAddress);
            }
            else
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "GetNetworkSettingsCaps: Unspecified default gateway.");
                // A missing gateway is reported as the unspecified address of the matching family,
                // never left absent.
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_DEFAULT_GATEWAY, m_connectParams.IsIPv4 ? "0.0.0.0" : "::");
            }

            string hostname = String.Empty;
            yield return Arbiter.Choice(m_deviceService.GetHostnameCcr(new GetHostname()),
                delegate(GetHostnameResponse result)
                {
                    hostname = result?.HostnameInformation?.Name;
                },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // An empty hostname keeps whatever CAM_NAME was already set, not clearing it.
            if (!string.IsNullOrEmpty(hostname))
            {
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_NAME, hostname);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "GetNetworkSettingsCaps: Exit.");
        }

        private IEnumerator<ITask> GetInputPinCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetInputCaps: Entry.");
            EntityCapsConfiguration inputPinCapsConfiguration = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);

            if (inputPinCapsConfiguration == null || inputPinCapsConfiguration.NumberOfInstances <= 0 || m_deviceIOService == null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetInputCaps: Input pins are not supported for this unit.");
                DebugTrace.Info("ONVIF", m_unitGuid, "GetInputCaps: Exit.");
                yield break;
            }

            DigitalInput[] digitalInputs = null;
            yield return Arbiter.Choice(m_deviceIOService.GetDigitalInputsCcr(new GetDigitalInputs()),
                delegate(DigitalInput[] result)
                {
                    digitalInputs = result;
                },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (digitalInputs == null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetInputCaps: GetDigitalInputs call is not supported for this unit.");

                // With more than one input pin and token-based input events, an event cannot be
                // tied to a pin without the tokens from GetDigitalInputs, so all input pin
                // entities are removed. With exactly one pin, events are attributed to that pin.
                if (inputPinCapsConfiguration.NumberOfInstances > 1 && m_eventParser != null && m_eventParser.SupportsInputPin && m_eventParser.InputEventsRequireToken)
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, "GetInputCaps: Cannot support input pins because tokens cannot be retrieved.");
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.InputPin); // Remove input pins.
                }
                else if (m_eventParser != null && m_eventParser.SupportsInputPin && m_eventParser.InputEventsRequireToken)
                {
                    // Workaround: If the unit has only one input, we know that the event raised by the unit is that of the only entity.
                    // This should actually be supported by a unit providing tokens and dumping the sender ID, but at this moment, we are not receiving the sender ID.
                    DebugTrace.Error("ONVIF", m_unitGuid, "GetInputCaps: Input pin events require a token but GetDigitalInputs is not supported. Activating workaround because teh unit has a single input.");
                }
            }
            else
            {
                // Only as many pins as the device capabilities reported are kept. For example, a
                // count of 2 with 4 inputs returned keeps the first 2.
                var inputPinCapsSet = OnvifDeviceIOHelpers.BuildDigitalInputsCaps(digitalInputs.Take(inputPinCapsConfiguration.NumberOfInstances));
                // The placeholder input entities are replaced, not merged, by the ones built from
                // the device response.
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.InputPin);
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(inputPinCapsSet);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "GetInputCaps: Exit.");
        }

        private IEnumerator<ITask> GetOutputPinCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: Entry.");
            EntityCapsConfiguration outputPinCapsConfiguration = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.OutputPin);

            if (outputPinCapsConfiguration == null || outputPinCapsConfiguration.NumberOfInstances <= 0 || m_deviceIOService == null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: Output pins are not supported for this unit.");
                DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: Exit.");
                yield break;
            }

            RelayOutput[] relayOutputs = null;
            yield return Arbiter.Choice(m_deviceIOService.GetRelayOutputsCcr(new GetRelayOutputs()),
                delegate(RelayOutput[] result)
                {
                    relayOutputs = result;
                },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (relayOutputs == null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: GetRelayOutputs call is not supported for this unit.");
                DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: Exit.");

                yield break;
            }

            // As with inputs, the output list is truncated to the reported instance count and
            // replaces the existing output entities.
            var outputPinCapsSet = OnvifDeviceIOHelpers.BuildDigitalOutputsCaps(relayOutputs.Take(outputPinCapsConfiguration.NumberOfInstances));
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.OutputPin);
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(outputPinCapsSet);
            DebugTrace.Info("ONVIF", m_unitGuid, "GetOutputCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetGeneralCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetGeneralCaps: Entry.");
            string manufacturer = "";
            string modelname = "";
            string firmware = "";

            yield return Arbiter.Choice(m_deviceService.GetDeviceInformationCcr(new GetDeviceInformation()),
                delegate(GetDeviceInformationResponse result)
                {
                    if (result != null)
                    {
                        manufacturer = result.Manufacturer;
                        modelname = result.Model;
                        firmware = result.FirmwareVersion;
                    }
                },
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // A failed device-information query is not fatal. Generic names are used and the
            // response is reset to OK so the remaining steps still run. Firmware is left empty in
            // that case.
            if (!responseMsg.IsOk())
            {
                manufacturer = "Unknown Manufacturer";
                modelname = "Generic Onvif Device";
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning("ONVIF", m_unitGuid, "GetGeneralCaps: Unable to query device for manufacturer and modelname info.");
            }

            // The MAC address can override the manufacturer reported by the device, and the first
            // matching OUI in the table wins. An ArgumentNullException from the MAC helpers is
            // logged and swallowed, so both the override and the restricted-unit flag are then
            // skipped.
            try
            {
                foreach (
                    KeyValuePair<string, string> entry in m_manufacturers)
                {
                    if (CheckIfMacAddressMatchesOui(m_networkInterface.Info.HwAddress, entry.Key))
                    {
                        manufacturer = entry.Value;
                        break;
                    }
                }

                // Restricted OUIs are stored in lowercase hex without separators, so the extracted
                // OUI is lowercased before the lookup.
                if (m_restrictedUnitsOUIs.Contains(ExtractOuiFromMacAddress(m_networkInterface.Info.HwAddress).ToLowerInvariant())) {
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.RESTRICTED_UNIT, true);
                }
            }
            catch (ArgumentNullException exn)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, $"Argument '{exn.ParamName}' was null.");
            }

            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_MANUFACTURER, manufacturer);
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_MODEL, modelname);
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CAM_FIRMWAREVERSION, firmware);
            DebugTrace.Info("ONVIF", m_unitGuid, "GetGeneralCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetImagingCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetImagingCaps: Entry.");
            if (m_imagingService != null)
            {
                foreach (var videoEncoderConfig in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.FindAll(item => item.Type == EntityType.VideoEncoder))
                {
                    KeepCurrentSessionTransactionAlive(responseMsg);

                    // Imaging and PTZ need the token of the autopan entity, not the0 camera's video source.
                    string vsToken = videoEncoderConfig.InternalCapabilities.GetPairOfType(ParameterType.VideoSourceToken).Value;
                    m_imagingControls[vsToken] = new OnvifImagingControl(vsToken, m_imagingService, this);
                    ResponseMsg imagingResponse = new ResponseMsg();
                    yield return new SafeIterativeTask(() => m_imagingControls[vsToken].GetCapabilities(videoEncoderConfig, imagingResponse));
                    if (imagingResponse.IsOk() == false)
                    {
                        // The entry is kept but set to null on failure. Code that reads
                        // m_imagingControls must therefore check for null values, not only for
                        // missing keys.
                        m_imagingControls[vsToken] = null;
                        DebugTrace.Error("ONVIF", m_unitGuid, "GetImagingCaps: Unexpected error when getting imagin caps for video source " + vsToken + "\n" + imagingResponse.ResponseParams.StatusDetails);
                    }
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "GetImagingCaps: Exit.");
        }

        // Left out of the build: GetPlaybackCaps is built once, from OnvifUnit.PlaybackCaps.cs, whose callees (032's OnvifUnitPlayback constructor) exist.
#if REPEAT_BUILT_ELSEWHERE
        private IEnumerator<ITask> GetPlaybackCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetPlaybackCaps: Entry.");

            // A new playback object is created on every query and replaces any earlier one.
            m_unitPlayback = new OnvifUnitPlayback(this, m_capsBuilder, m_dispatcherQueue, m_connectParams as OnvifConnectParams);

            ResponseMsg playbackResponse = new ResponseMsg();
            yield return new SafeIterativeTask(() => m_unitPlayback.GetCapabilities(playbackResponse));
            if (!playbackResponse.IsOk())
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "GetPlaybackCaps: Failed to get playback service capabilities.");
            }
            else
            {
                if (m_unitPlayback.IsSupported)
                {
                    Trace.Assert(m_mediaClient != null, "m_mediaClient should not be null.");

                    // Without a streaming-capable media client, playback is reported as having no
                    // RTSP transport while still counting as supported.
                    if (m_mediaClient == null || !m_mediaClient.StreamingSupported)
                    {
                        m_unitPlayback.UpdatePlaybackCapabilities(new[] { RtspTransport.NotSupported }, RtspStatusCode.Ok);
                    }
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "GetPlaybackCaps: Exit.");
        }
#endif

        protected virtual IEnumerator<ITask> GetHardwareMotionDetectionCaps(ResponseMsg responseMsg)
        {
            yield break;
        }

        // Left out of the build: GetPtzCaps is built once, from OnvifUnitPtz.cs, whose callees (OnvifPtzVer12, OnvifLensControl) exist; this copy's PTZ service creator exists nowhere.
#if REPEAT_BUILT_ELSEWHERE
        protected virtual IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Entry.");

            // The PTZ address comes only from the device-capabilities parse. Without it, PTZ is
            // skipped with no error.
            if (string.IsNullOrEmpty(m_ptzServiceXAddr))
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: No support for Ptz service.");
                DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Exit.");
                yield break;
            }

            PtzServiceAvailability ptzServiceAvailability = new PtzServiceAvailability();

            // The date/time call is used only as a reachability probe before PTZ setup. A real
            // fault disables PTZ and resets the response to OK so capability discovery continues.
            // A handled exception that leaves the response OK still lets PTZ go ahead.
            yield return Arbiter.Choice(m_deviceService.GetSystemDateAndTimeCcr(new GetSystemDateAndTime()), delegate(GetSystemDateAndTimeResponse _) { },
                delegate(Exception e)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                    if (responseMsg.IsOk()) return;
                    ptzServiceAvailability.IsError = true;
                    DebugTrace.Warning("ONVIF", m_unitGuid, "GetPtzCaps: Could not GetSystemDateAndTime, ignoring");
                    responseMsg.ResetToOkStatus();
                });

            if (ptzServiceAvailability.IsError == false)
            {
                yield return new SafeIterativeTask(() => OnvifPtzServiceCreator.Create(m_dispatcherQueue, m_ptzServiceXAddr, m_connectParams as OnvifConnectParams, ptzServiceAvailability, m_capsBuilder, this));
                if (!ptzServiceAvailability.CanSupport)
                {
                    DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: No support for Ptz service.");
                    DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Exit.");
                    yield break;
                }

                // Now that a PTZ client has been created, let's divvy them up by source token.
                // First, we will fetch a "phony" client given to us by the ONVIF Ptz service creator.
                // This phony client has the capabilities of all the actual clients, and that is the only reason we need it.
                IOnvifPtz generalPtzClient = ptzServiceAvailability.Ptz;

                // Now we're going to check that the number of video encoders == the number of tokens reported by the capabilities call. This must necessarily be true.
                Trace.Assert(m_capsBuilder.Configuration.GetSubEntitiesCount(EntityType.VideoEncoder) == ptzServiceAvailability.PtzCapabilities.Tokens.Count);

                // The third parameter of PtzCapabilities (Tokens) is immaterial because ptzServiceAvailability is discarded immediately.
                var ptzCapabilities = new PtzCapabilities((PtzCapabilities.PtzCapabilityBits)ptzServiceAvailability.PtzCapabilities.BinaryData, ptzServiceAvailability.PtzCapabilities.MaximumNumberOfPresets, 0);

                m_capsBuilder.Configuration.MergePtzCapabilities(ptzCapabilities);

                // Now for the actual variation: it is possible that the "Capabilities" call will report a video encoder token, and not its associated PTZ token. How do we know which is which? Well, PTZ video source affiliation works differently than imaging video source affiliation. For Imaging, we just pass in the video source token to all operations on imaging, but for PTZ, We would get back an error. Instead, we get back a Configuration object containing that Video Source token in the VsConfigToken property. So we must request each PTZ configuration and properly populate our ptzClients map with the 'true' tokens.
                for (int i = 0; i < ptzServiceAvailability.PtzCapabilities.Tokens.Count; ++i)
                {
                    string token = ptzServiceAvailability.PtzCapabilities.Tokens[i];

                    ResponseMsg ptzResponse = new ResponseMsg();

                    // We must pass in the "cloned" ptz client object in order to retain proper values for timing and connection parameters.
                    yield return new SafeIterativeTask(() => OnvifPtzServiceCreator.CreateClonedIOnvifPtzObject(m_dispatcherQueue, token, generalPtzClient, ptzResponse, m_capsBuilder, this));

                    // If one token fails, only that source loses its PTZ link. The loop moves on
                    // to the other tokens.
                    if (ptzResponse.IsOk() == false)
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "GetPtzCaps: Was unable to create a PTZ client with token " + token + ". These two adjacent video sources will not be linked together properly in ONVIF Device Manager.");
                        continue;
                    }
                    // A fresh response is used so a failure here is not confused with the
                    // client-creation result, and neither one touches the overall response.
                    ptzResponse = new ResponseMsg();
                    yield return new SafeIterativeTask(() => ResolvePtzRelations(token, ptzResponse));
                    if (!ptzResponse.IsOk())
                    {
                        DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: unable to resolve PTZ/VIDEO relation. ");
                    }
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Exit.");
        }
#endif

        #region Events

        // Left out of the build: GetEventCaps is built once, from OnvifUnit.EventCapsImagingAndOutputPins.cs, whose callees exist.
#if REPEAT_BUILT_ELSEWHERE
        private IEnumerator<ITask> GetEventCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: Entry.");

            // Get device properties.
            EventServiceAvailability eventServiceAvailability = new EventServiceAvailability();
            string preferredPullPointAddress = null;
            if (!string.IsNullOrEmpty(m_eventsServiceXAddr))
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: Device property GetEventsServiceCapabilities");

                EventPortClientCcr eventClient = new EventPortClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, m_eventsServiceXAddr);
                yield return Arbiter.Choice(eventClient.GetEventProperties(), eventServiceAvailability.UpdateCapabilities,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // Only the NotAssigned state sets a preferred pull-point address. Every other
                // state leaves it null.
                switch (eventServiceAvailability.State)
                {
                    case PullPointSubscriptionState.NotAvailable:
                        DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: PullPointSubscriptionState.NotAvailable.");
                        break;

                    case PullPointSubscriptionState.NotAssigned:
                        DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: PullPointSubscriptionState.NotAssigned.");
                        preferredPullPointAddress = m_eventsServiceXAddr;
                        break;

                    case PullPointSubscriptionState.BeingAssigned:
                        DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: PullPointSubscriptionState.BeingAssigned.");
                        break;

                    case PullPointSubscriptionState.Assigned:
                        DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: PullPointSubscriptionState.Assigned.");
                        break;

                    default:
                        break;
                }
            }

            // Having no supported event topic fails the whole capability request, but only if it
            // was still OK. An earlier failure is not overwritten.
            if (responseMsg.IsOk() && !eventServiceAvailability.HasAnyMatchingTopic)
            {
                responseMsg.ReplaceAndCommitResponse(ResponseCode.INTERNAL_SERVER_ERROR,
                                                    "There are no configured events that are supported in Microsoft Ip Video System!");
            }

            // Create event parser.
            if (m_eventParser == null)
            {
                EventParserFactory eventParserFactory = new EventParserFactory();
                yield return
                    new SafeIterativeTask(
                        () =>
                        eventParserFactory.GetEventParser(m_driverParams, m_unitGuid, m_capsBuilder.Configuration,
                                                          m_dispatcherQueue, m_connectParams as OnvifConnectParams));

                m_eventParser = eventParserFactory.Parser;
            }

            // Capabilities.
            yield return new SafeIterativeTask(() => m_eventParser.FinalizeCapabilities(responseMsg, eventServiceAvailability.NotificationSupport));
            DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: Exit.");
        }
#endif

        #endregion

        protected virtual IEnumerator<ITask> GetDriverSpecificCaps(ResponseMsg responseMsg)
        {
            yield break;
        }
    }
}
