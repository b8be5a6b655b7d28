using System;
using System.Collections.Generic;
using System.Threading;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Event;
using ONVIFCommunicationLayer.Imaging;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFProfileG.Playback;
using ONVIFUnitDriver.Imaging;
using ONVIFUnitDriver.Ptz;
using OnvifCommon;
using OnvifServices11 = OnvifServicesVer11;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using Event = OnvifServicesLatest.Event;
using SetRelayOutputState = OnvifServicesLatest.Device.SetRelayOutputState;
using ONVIFUnitDriver.Events;
using System.Linq;

namespace ONVIFUnitDriver
{
    public partial class OnvifUnit : AbstractUnit, IProfileGCallbacks
    {
        /// <summary>
        /// Fills in the event-related capabilities of the unit: subscribes to the camera's event
        /// service and then sets or clears the input pin and video event capabilities, depending on
        /// which parser was chosen. Subscription failures are written into responseMsg. The
        /// capability adjustments after the subscription run on every path, including when events
        /// are disabled or no events service address is known.
        /// </summary>
        [IteratorMethod]
        private IEnumerator<ITask> GetEventCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: Entry.");

            // Events are enabled by default. The internal ONVIF_EnableEvents parameter can only
            // turn them off, and only when it is present and parses as a boolean.
            bool eventsEnabled = true;
            ParamValuePair enableEventsParam = m_capsBuilder.Configuration.InternalCapabilities[ParameterType.ONVIF_EnableEvents];
            if (enableEventsParam != null)
            {
                enableEventsParam.TryGetBoolValue(ref eventsEnabled);
            }

            if (!String.IsNullOrEmpty(m_eventsServiceXAddr) && eventsEnabled)
            {
                TopicSetType topicSet = null;

                OnvifConnectParams connectParams = m_connectParams as OnvifConnectParams;
                using (EventPortTypeClientCcr eventServiceClient = new EventPortTypeClientCcr(
                    m_dispatcherQueue, connectParams, m_eventsServiceXAddr, null, true))
                {
                    yield return
                        eventServiceClient.GetEventPropertiesCcr(new Event.GetEventProperties())
                            .Choice(
                                result =>
                                {
                                    topicSet = result?.TopicSet;
                                },
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }

                // The first attempt passes true as the last constructor argument and the retry
                // passes false. The existing note ties this retry to a camera that rejects one URL
                // form. A failure on the first attempt is not reported unless the retry also
                // fails.
                if (!responseMsg.IsOk())
                {
                    //NOTE: Quirk for Arecont AV8185DN. If the url is not capitalized the camera will send an error response
                    using (EventPortTypeClientCcr retryEventServiceClient = new EventPortTypeClientCcr(m_dispatcherQueue, connectParams,
                        m_eventsServiceXAddr, null, false))
                    {
                        // The fault from the first attempt has to be cleared before retrying.
                        // Otherwise IsOk() would stay false even if the retry succeeds, and the
                        // unit would be left with no parser.
                        responseMsg.ResetToOkStatus();

                        yield return
                            retryEventServiceClient.GetEventPropertiesCcr(new Event.GetEventProperties())
                                .Choice(
                                    result =>
                                    {
                                        topicSet = result?.TopicSet;
                                    },
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                    }
                }

                // A successful response with no TopicSet is treated the same as a failure: no
                // parser is created. Later code then treats every event capability as unsupported.
                if (responseMsg.IsOk() && topicSet != null)
                {
                    string unitTypeName = m_capsBuilder.Configuration.Capabilities[ParameterType.UnitType].Value;
                    // The parser depends on both the unit type and the advertised topics. It may
                    // come back null, and that also means no event support.
                    m_eventParser = OnvifEventParserGenerator.Instance.GetParser(unitTypeName, topicSet);

                    if (m_eventParser != null)
                    {
                        ParamValuePair paramValue = m_capsBuilder.Configuration.InternalCapabilities[ParameterType.ONVIF_EventType];

                        // Only the exact value "BaseNotification", compared case-insensitively,
                        // selects the base notification path. A missing or different value falls
                        // back to the pull point manager.
                        if (paramValue != null && String.Equals(paramValue.Value, "BaseNotification",
                                StringComparison.OrdinalIgnoreCase))
                        {
                            var parameters = new AddSubscriptionParams(
                                m_unitGuid, m_connectParams as OnvifConnectParams, m_eventsServiceXAddr);

                            yield return
                                new SafeIterativeTask(
                                    () =>
                                        OnvifBaseNotificationEventManager.Instance.AddSubscription(
                                            parameters, responseMsg));

                            // If the subscription fails, the parser is dropped. This makes the
                            // capability code below report no event support, rather than
                            // advertising events that will never arrive.
                            if (!responseMsg.IsOk())
                            {
                                m_eventParser = null;
                            }
                        }
                        else
                        {
                            m_pullPointManager = new OnvifPullPointEventManager(this,
                                this.UnitGuid,
                                m_dispatcherQueue,
                                m_connectParams as OnvifConnectParams,
                                m_eventsServiceXAddr);

                            yield return
                                new SafeIterativeTask(() =>
                                    m_pullPointManager.AddSubscription(responseMsg));

                            // Both the parser and the pull point manager are cleared so that
                            // nothing is left behind from a failed subscription.
                            if (!responseMsg.IsOk())
                            {
                                m_eventParser = null;
                                m_pullPointManager = null;
                            }
                        }
                    }
                }
            }

            // Without a parser that reports input pins, the input sub-entity is given zero
            // instances, so no inputs are exposed at all.
            if (m_eventParser == null ||
                !m_eventParser.SupportsInputPin)
            {
                var inputCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);
                if (inputCaps != null)
                {
                    inputCaps.NumberOfInstances = 0;
                }
            }
            else if (m_eventParser.SupportedInputPinStateType == InputPinStateType.OpenClose)
            {
                var inputCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);
                if (inputCaps != null)
                {
                    // This uses Add rather than UpdateOrAdd, so running it a second time on the
                    // same configuration adds another entry.
                    inputCaps.Capabilities.Add(new ParamValuePair(ParameterType.Input_NumericalPinState, true));
                }
            }

            foreach (EntityCapsConfiguration capsConfiguration in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration)
            {
                if (capsConfiguration.Type == EntityType.VideoEncoder)
                {
                    // When there is no motion support, MotionDetected is forced to false, and the
                    // motion position id and state entries are removed so no stale motion
                    // capabilities remain.
                    if (m_eventParser == null || !m_eventParser.SupportsMotion)
                    {
                        capsConfiguration.Capabilities.UpdateOrAdd(ParameterType.Video_MotionDetected, false);
                        ParamValuePair previousValue;
                        if (capsConfiguration.Capabilities.TryGetValue(ParameterType.Video_MotionPosId, out previousValue))
                        {
                            capsConfiguration.Capabilities.Remove(previousValue);
                        }

                        if (capsConfiguration.Capabilities.TryGetValue(ParameterType.Video_MotionPosState, out previousValue))
                        {
                            capsConfiguration.Capabilities.Remove(previousValue);
                        }
                    }

                    // These capabilities are only ever set to true here. Anything the parser does
                    // not support is left at whatever value it already had.
                    if (m_eventParser != null)
                    {
                        if (m_eventParser.SupportsSignalLost)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_SignalLoss,
                                true);

                        if (m_eventParser.SupportsObjectLeft)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_ObjectLeft,
                                true);

                        if (m_eventParser.SupportsObjectRemoved)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_ObjectRemoved,
                                true);

                        if (m_eventParser.SupportsTampering)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_Tampering,
                                true);

                        if (m_eventParser.SupportsFaceDetection)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_FaceDetection,
                                true);

                        if (m_eventParser.SupportsAudioAlarm)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_AudioAlarmDetection,
                                true);

                        if (m_eventParser.SupportsVideoAnalytics)
                            capsConfiguration.Capabilities.UpdateOrAdd(
                                ParameterType.Video_AnalyticsSupported,
                                true);
                    }
                }
            }
            // Every video sub-entity is marked as a motion imager, whether or not there is a
            // parser or motion support.
            foreach (EntityCapsConfiguration capsConfiguration in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration)
            {
                if (capsConfiguration.Type == EntityType.VideoEncoder)
                {
                    capsConfiguration.Capabilities.UpdateOrAdd(ParameterType.Video_IsMotionImager, true);
                }
            }

            foreach (var capsConfiguration in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration)
            {
                if (capsConfiguration.Type == EntityType.VideoEncoder)
                {
                    capsConfiguration.Capabilities.UpdateOrAdd(ParameterType.Video_IsMotionImager, true);
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "GetEventCaps: Exit.");
        }

        /// <summary>
        /// Applies imaging and attribute changes first, then a codec change if one was requested. A
        /// null setConfigParams or Params list skips both steps.
        /// </summary>
        [IteratorMethod]
        IEnumerator<ITask> SetConfig_VideoImagingAndAttributes(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            if (OnvifImagingControl.IsAnyParameterHandledByImagingControl(setConfigParams?.Params))
            {
                yield return
                    new SafeIterativeTask(() => SetConfig_VideoAttributes(responseMsg, setConfigParams));
            }

            // The codec change is given the caps of the entity that setConfigParams.EntityGuid
            // identifies.
            if (setConfigParams?.Params?.Contains(ParameterType.VideoEncoder_Codec) ?? false)
            {
                var currentEntityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
                yield return
                    new SafeIterativeTask(() => m_mediaClient.ChangeCodecs(responseMsg, setConfigParams, currentEntityCaps));
            }
        }

        /// <summary>
        /// Switches one relay output to the requested state. It does nothing unless both the
        /// requested pin state and the entity's relay id are present.
        /// </summary>
        [IteratorMethod]
        IEnumerator<ITask> SetConfig_OutputPins(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps entityCaps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_OutputPins: Entry.");

            ParamValuePair outputPinStateParam = setConfigParams.Params.GetPairOfType(ParameterType.Output_PinState);

            //Relay token
            ParamValuePair outputPinIndex;

            // The relay token comes from the entity's internal Output_RelayID parameter, not from
            // the requested parameters.
            if (outputPinStateParam != null && entityCaps.InternalParams.TryGetValue(ParameterType.Output_RelayID, out outputPinIndex))
            {
                yield return m_deviceService.SetRelayOutputStateCcr(new SetRelayOutputState()
                {
                    RelayOutputToken = outputPinIndex.Value,
                    LogicalState = OnvifDeviceIOHelpers.ConvertOutputPinState(outputPinStateParam.Value)
                }).Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, $"SetConfig_OutputPins: Unable to change output pin: {outputPinIndex.Value} to state: {outputPinStateParam.Value}.");
                    // A failed relay change exits early, so the exit trace is only written on
                    // success or when there was nothing to do.
                    yield break;
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_OutputPins: Exit.");
        }

        // Left out of the build: repeats SetConfig_NetworkSettings (OnvifUnit.SetConfigAndCommands.cs) in another generation's types; nothing calls it.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Builds a single SetNetworkInterfaces request from the requested address settings,
        /// gateway and HTTP port, compared against the camera defaults kept for this unit. Fields
        /// that already match the defaults are left out. If the camera says a reboot is needed, the
        /// connection check timer is stopped.
        /// </summary>
        [IteratorMethod]
        IEnumerator<ITask> SetConfig_EthernetSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            bool rebootNeeded = false;

            yield return
                m_deviceClient.GetNetworkInterfacesCapability(true)
                    .Choice(
                        resp =>
                        {
                            // Before the comparisons, a missing HTTP port is filled in with the
                            // default port. As a result, the port block further down finds a
                            // match and marks the parameter for deletion.
                            if (!setConfigParams.Params.Contains(ParameterType.HttpPortNumber))
                                setConfigParams.Params[ParameterType.HttpPortNumber] = m_defaultHttpPort.ToString();

                            var nwiReq = new SetNetworkInterfaces(m_deviceClient.Timeout)
                            {
                                InterfaceToken = resp.InterfaceToken
                            };

                            SetNetworkInterfaces cameraDefaults = null;

                            // Stored defaults are only used when they are OnvifStreamInformation.
                            // Otherwise an empty SetNetworkInterfaces is used, so every
                            // "Manual"-style comparison sees null.
                            if (UnitDriverList.Instance.GetCameraDefaults(m_unitGuid) as OnvifStreamInformation !=
                                null)
                            {
                                cameraDefaults =
                                    ((OnvifStreamInformation)UnitDriverList.Instance.GetCameraDefaults(m_unitGuid))
                                    .NetworkInterfaceInfo?.SetNetworkInterfaces;
                            }

                            if (cameraDefaults == null)
                            {
                                cameraDefaults = new SetNetworkInterfaces();
                            }

                            // An address type that is missing or cannot be parsed becomes Unknown
                            // and falls through to the default case.
                            switch (UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType), IPAddressType.Unknown))
                            {
                                case IPAddressType.Static:
                                    // A static address is only sent when the address, prefix or
                                    // DHCP mode differs from the defaults. The address comparison
                                    // ignores case. With empty defaults, the null-conditional
                                    // makes the address comparison fail, and the prefix and DHCP
                                    // reads are then skipped by short-circuiting.
                                    if (!(string.Compare(
                                              cameraDefaults.NetworkInterface?.IPv4Configuration?.ManualAddress
                                                  ?.Address, setConfigParams.Params.GetValue(ParameterType.AD_IPAddress), StringComparison.OrdinalIgnoreCase) ==
                                          0
                                          &&
                                          cameraDefaults.NetworkInterface.IPv4Configuration.PrefixLength ==
                                          Convert.ToInt32(
                                              setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix))
                                          &&
                                          cameraDefaults.NetworkInterface.IPv4Configuration.DHCP ==
                                          OnvifNetworkHelper.TranslateIpAddrType(
                                              UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(
                                                  ParameterType.AD_IPAddressType), IPAddressType.Unknown))))
                                    {
                                        nwiReq.NetworkInterface = new NetworkInterface(m_deviceService.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration =
                                            new OnvifServices11.IPv4NetworkInterface(m_deviceClient.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration.ManualAddress =
                                            new OnvifServices11.PrefixedIPv4Address(m_deviceClient.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration.ManualAddress.Address =
                                            setConfigParams.Params.GetValue(ParameterType.AD_IPAddress);

                                        nwiReq.NetworkInterface.IPv4Configuration.PrefixLength =
                                            Convert.ToInt32(setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix));

                                        nwiReq.NetworkInterface.IPv4Configuration.DHCP =
                                            OnvifNetworkHelper.TranslateIpAddrType(
                                                UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType),
                                                    IPAddressType.Unknown));
                                    }
                                    break;
                                case IPAddressType.Static_WithTimeout:
                                    // The same difference test as the Static case, but written
                                    // with != terms instead of a negated equality.
                                    if ((string.Compare(
                                             cameraDefaults.NetworkInterface?.IPv4Configuration?.ManualAddress?.Address,
                                             setConfigParams.Params.GetValue(ParameterType.AD_IPAddress), StringComparison.OrdinalIgnoreCase) !=
                                         0) ||
                                        cameraDefaults.NetworkInterface.IPv4Configuration.PrefixLength !=
                                        Convert.ToInt32(
                                            setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix)) ||
                                        cameraDefaults.NetworkInterface.IPv4Configuration.DHCP !=
                                        OnvifNetworkHelper.TranslateIpAddrType(
                                            UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType),
                                                IPAddressType.Unknown)))
                                    {
                                        // The mode starts out as static. It keeps the camera's
                                        // previous mode if the camera was already manual, or if
                                        // the requested address and prefix equal the stored manual
                                        // address.
                                        var dhcp =
                                            OnvifNetworkHelper.TranslateIpAddrType(
                                                IPAddressType.Static);

                                        var prevDhcp = cameraDefaults.NetworkInterface?.IPv4Configuration?.DHCP;

                                        if (prevDhcp != null)
                                        {
                                            if (prevDhcp != IPv4AddressConfigurationMethod.Manual)
                                            {
                                                var manualAddress = new OnvifServices11.PrefixedIPv4Address();
                                                manualAddress.Address =
                                                    setConfigParams.Params.GetValue(ParameterType.AD_IPAddress);
                                                manualAddress.PrefixLength =
                                                    Convert.ToInt32(
                                                        setConfigParams.Params.GetValue(
                                                            ParameterType.AD_NetworkPrefix));

                                                if (cameraDefaults.NetworkInterface?.IPv4Configuration?.ManualAddress?
                                                        .Address == manualAddress.Address
                                                    &&
                                                    cameraDefaults.NetworkInterface?.IPv4Configuration?.ManualAddress?
                                                        .PrefixLength == manualAddress.PrefixLength)
                                                {
                                                    dhcp = OnvifNetworkHelper.TranslateIpAddrType(prevDhcp.Value);
                                                }
                                            }
                                            else
                                            {
                                                dhcp = OnvifNetworkHelper.TranslateIpAddrType(prevDhcp.Value);
                                            }
                                        }

                                        nwiReq.NetworkInterface = new NetworkInterface(m_deviceService.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration =
                                            new OnvifServices11.IPv4NetworkInterface(m_deviceClient.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration.ManualAddress =
                                            new OnvifServices11.PrefixedIPv4Address(m_deviceClient.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration.ManualAddress.Address =
                                            setConfigParams.Params.GetValue(ParameterType.AD_IPAddress);

                                        nwiReq.NetworkInterface.IPv4Configuration.PrefixLength =
                                            Convert.ToInt32(setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix));

                                        nwiReq.NetworkInterface.IPv4Configuration.DHCP = dhcp;
                                    }
                                    break;
                                case IPAddressType.DHCP:
                                case IPAddressType.AutoIP:
                                    OnvifServices11.PrefixedIPv4Address defaultAddress = cameraDefaults
                                        .NetworkInterface?.IPv4Configuration?.ManualAddress;

                                    // An update is needed unless all three match the defaults: the
                                    // DHCP mode, the address, and the prefix. A missing stored
                                    // address only matches a blank requested address, and missing
                                    // prefixes count as 0.
                                    var needUpdate =
                                        !(cameraDefaults.NetworkInterface?.IPv4Configuration?.DHCP ==
                                          OnvifNetworkHelper.TranslateIpAddrType(
                                              UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType),
                                                  IPAddressType.Unknown)) &&
                                          (defaultAddress?.Address == null
                                              ? string.IsNullOrWhiteSpace(setConfigParams.Params.GetValue(ParameterType.AD_IPAddress))
                                              : defaultAddress.Address ==
                                                setConfigParams.Params.GetValue(ParameterType.AD_IPAddress)) &&
                                          ((defaultAddress?.PrefixLength) ?? 0) ==
                                          Convert.ToInt32(setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix)
                                              ?? "0"));

                                    if (needUpdate)
                                    {
                                        nwiReq.NetworkInterface = new NetworkInterface(m_deviceService.Timeout);
                                        nwiReq.NetworkInterface.IPv4Configuration =
                                            new OnvifServices11.IPv4NetworkInterface(m_deviceClient.Timeout);

                                        // A fallback manual address is only included when one was
                                        // actually requested. Otherwise only the DHCP mode is
                                        // sent.
                                        if (!string.IsNullOrWhiteSpace(setConfigParams.Params.GetValue(ParameterType.AD_IPAddress)))
                                        {
                                            var manualIp = new OnvifServices11.PrefixedIPv4Address(m_deviceClient.Timeout);
                                            manualIp.Address = setConfigParams.Params.GetValue(ParameterType.AD_IPAddress);
                                            manualIp.PrefixLength =
                                                Convert.ToInt32(setConfigParams.Params.GetValue(ParameterType.AD_NetworkPrefix)
                                                    ?? "0");

                                            nwiReq.NetworkInterface.IPv4Configuration.ManualAddress
                                                = manualIp;
                                        }

                                        nwiReq.NetworkInterface.IPv4Configuration.DHCP =
                                            OnvifNetworkHelper.TranslateIpAddrType(
                                                UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType),
                                                    IPAddressType.Unknown));
                                    }
                                    break;
                                default:
                                    // For an unknown address type, the HTTP port is marked for
                                    // deletion and no address is sent.
                                    setConfigParams.Params[ParameterType.HttpPortNumber] =
                                        GenericParamValuePair.MarkToBeDeleted;
                                    break;
                            }
                            var gatewayAddress = setConfigParams.Params[ParameterType.AD_GatewayIP]?.Value;
                            if (!string.IsNullOrWhiteSpace(gatewayAddress)) 
                            {
                                // The gateway is only sent when the defaults hold no gateway or a
                                // first gateway that differs from the requested one.
                                if (string.IsNullOrWhiteSpace(cameraDefaults.NetworkInterface?.IPv4Configuration
                                                                   ?.ManualGateway?.FirstOrDefault())
                                    || (cameraDefaults.NetworkInterface
                                            .IPv4Configuration.ManualGateway.FirstOrDefault() != gatewayAddress))
                                {
                                    if (nwiReq.NetworkInterface == null)
                                    {
                                        nwiReq.NetworkInterface = new NetworkInterface(m_deviceService.Timeout);
                                    }

                                    if (nwiReq.NetworkInterface.IPv4Configuration == null)
                                    {
                                        nwiReq.NetworkInterface.IPv4Configuration =
                                            new OnvifServices11.IPv4NetworkInterface(m_deviceClient.Timeout);
                                    }

                                    nwiReq.NetworkInterface.IPv4Configuration.ManualGateway =
                                        new[]
                                        {
                                            gatewayAddress
                                        };
                                }
                            }

                            // If the requested port equals the default port, it is marked for
                            // deletion and not sent.
                            if (setConfigParams.Params.Contains(ParameterType.HttpPortNumber))
                            {
                                if (string.Compare(m_defaultHttpPort.ToString(),
                                        setConfigParams.Params[ParameterType.HttpPortNumber].Value,
                                        StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    setConfigParams.Params[ParameterType.HttpPortNumber] =
                                        GenericParamValuePair.MarkToBeDeleted;
                                }
                                else
                                {
                                    int port;
                                    if (int.TryParse(setConfigParams.Params[ParameterType.HttpPortNumber].Value, out port) == true)
                                    {
                                        // A port that differs from resp.Enabled converted to a
                                        // number drops any address changes built so far.
                                        // resp.Enabled is a bool, so it converts to 0 or 1.
                                        if (port != Convert.ToInt32(resp.Enabled))
                                        {
                                            nwiReq.NetworkInterface = null;
                                        }
                                    }
                                    else
                                    {
                                        setConfigParams.Params[ParameterType.HttpPortNumber] =
                                            GenericParamValuePair.MarkToBeDeleted;
                                    }
                                }

                                // A protocol entry is only added when address changes survived the
                                // check above.
                                if (nwiReq.NetworkInterface != null)
                                {
                                    OnvifServices11.EnabledAndPortInt enabledAndPort =
                                         new OnvifServices11.EnabledAndPortInt(m_deviceClient.Timeout);


                                    // HTTP is enabled whenever the requested port is not "0". In
                                    // that case only it is sent as disabled.
                                    if (setConfigParams.Params.GetValue(ParameterType.HttpPortNumber) != "0")
                                    {
                                        enabledAndPort.Enabled = true;
                                    }
                                    else
                                    {
                                        enabledAndPort.Enabled = false;
                                    }

                                    enabledAndPort.Port =
                                        Convert.ToInt32(setConfigParams.Params.GetValue(ParameterType.HttpPortNumber));

                                    nwiReq.NetworkInterface.NetworkProtocols =
                                        new OnvifServices11.NetworkProtocol[1]
                                        {
                                            new OnvifServices11.NetworkProtocol(m_deviceClient.Timeout
                                                )
                                            {
                                                Name = ONVIFCommunicationLayer.OnvifNetworkHelper.TranslateOnvifProtocolApi(
                                                ProtocolApi.HTTP),
                                                Port = new int[]{ enabledAndPort.Port},
                                                Enabled = enabledAndPort.Enabled
                                            }
                                        };
                                }

                                if ((nwiReq.NetworkInterface != null) && (nwiReq.NetworkInterface.NetworkProtocols != null))
                                {
                                    UnitDriversInterfaces.Specialized.IOnvifUnit iOnvifUnit = this as UnitDriversInterfaces.Specialized.IOnvifUnit;

                                    if (iOnvifUnit != null)
                                    {
                                        // The unit extension gets the chance to change the single
                                        // HTTP protocol entry before it is sent.
                                        nwiReq.NetworkInterface.NetworkProtocols[0] = iOnvifUnit.OnvifUnitExtension.AddPortToNetworkProtocol(nwiReq.NetworkInterface.NetworkProtocols[0]);
                                    }
                                }
                            }

                            /*Always set IPVersion. Otherwise we don't know if it fails or succeeds*/
                            nwiReq.NetworkInterface = nwiReq.NetworkInterface ?? new NetworkInterface(m_deviceService.Timeout);
                            // IPv4 is always enabled, and IPv6 is always sent as disabled with no
                            // configuration. The DNS settings are copied from the stored defaults,
                            // or sent as null when there are none.
                            nwiReq.NetworkInterface.IPv4Enabled = true;
                            nwiReq.NetworkInterface.IPv4Configuration
                                = nwiReq.NetworkInterface.IPv4Configuration ?? new OnvifServices11.IPv4NetworkInterface(m_deviceClient.Timeout);

                            try
                            {
                                // The DHCP field is assigned to itself. If a
                                // NullReferenceException is thrown here, it falls back to the
                                // requested address type.
                                nwiReq.NetworkInterface.IPv4Configuration.DHCP =
                                    nwiReq.NetworkInterface.IPv4Configuration.DHCP;
                            }
                            catch (NullReferenceException)
                            {
                                nwiReq.NetworkInterface.IPv4Configuration.DHCP =
                                    OnvifNetworkHelper.TranslateIpAddrType(
                                        UnitDriverHelper.ParseEnum(setConfigParams.Params.GetValue(ParameterType.AD_IPAddressType), IPAddressType.Unknown));
                            }
                            nwiReq.NetworkInterface.IPv6Enabled = false;
                            nwiReq.NetworkInterface.IPv6Configuration = null;
                            nwiReq.NetworkInterface.DNS =
                                cameraDefaults.NetworkInterface?.DNS;

                            // Both the success and fault callbacks of this call run inside the
                            // GetNetworkInterfacesCapability handler. That handler is the only
                            // place where rebootNeeded is set.
                            m_deviceClient.SetNetworkInterfaces(nwiReq,
                                result =>
                                {
                                    rebootNeeded = result != null && result.RebootNeeded;
                                },
                                exception => SoapFaultHelper.HandleServiceException(
                                    responseMsg, exception));
                        },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (rebootNeeded)
            {
                // Stops the periodic connection check by setting both its due time and its period
                // to infinite.
                m_connectionCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
#endif
    }
}
