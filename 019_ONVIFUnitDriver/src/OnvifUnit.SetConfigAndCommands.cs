using ONVIFProfileG.Playback;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFProfileG;
using ONVIFUnitDriver.Events;
using ONVIFUnitDriver.Imaging;
using ONVIFUnitDriver.MediaClient;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using Cameras.Common.Parameters;

namespace ONVIFUnitDriver
{
    /// <summary>
    /// ONVIF Interface Driver Class
    /// </summary>
    public partial class OnvifUnit : AbstractUnit, IProfileGCallbacks
    {
        /// <summary>
        /// This method executes the SetConfig call to the driver
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSetConfig: Entry.");

            // The top-level entity uses the unit caps directly; any other GUID is looked up among
            // the sub-entities.
            EntityCaps currentEntityCaps = m_Caps.Guid == setConfigParams.EntityGuid ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if (currentEntityCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidConfig, "Entity capabilities are null");
                DebugTrace.Error("ONVIF", m_unitGuid, "DoSetConfig: Entity capabilities are null");
                yield break;
            }

            switch (currentEntityCaps.Type)
            {
                case EntityType.VideoStream:
                    if (m_mediaClient != null)
                    {
                        // A missing media client skips video and audio changes silently, leaving
                        // the response OK.
                        yield return new SafeIterativeTask(() => m_mediaClient.SetConfig_VideoStream(responseMsg, setConfigParams, m_Caps));
                    }
                    break;
                case EntityType.AudioEncoder:
                    if (m_mediaClient != null)
                    {
                        yield return new SafeIterativeTask(() => m_mediaClient.SetConfig_AudioEncoder(responseMsg, setConfigParams, m_Caps));
                        // A failed audio encoder change is logged and ignored, so the overall
                        // SetConfig still succeeds.
                        if (!responseMsg.IsOk())
                        {
                            responseMsg.ResetToOkStatus();
                            DebugTrace.Warning("ONVIF", m_unitGuid, "DoSetConfig: Unable to change Audio Encoder configuration.");
                        }
                    }
                    break;
                case EntityType.OutputPin:
                    yield return new SafeIterativeTask(() => SetConfig_OutputPins(responseMsg, setConfigParams, currentEntityCaps));
                    break;
                case EntityType.VideoEncoder:
                    yield return new SafeIterativeTask(() => SetConfig_VideoEncoder(responseMsg, setConfigParams));
                    break;
                case EntityType.Unit:
                    yield return new SafeIterativeTask(() => SetConfig_Unit(responseMsg, setConfigParams));
                    break;
                case EntityType.PtzMotor:
                    yield return new SafeIterativeTask(() => SetConfig_PtzMotor(responseMsg, setConfigParams));
                    break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSetConfig: Exit.");
        }

        /// <summary>
        /// Used to set configuration Unit Attributes
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected virtual IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            var handledNetworkSettings = false;

            foreach (var pair in setConfigParams.Params)
            {
                switch (pair.ParamEnum)
                {
                    case ParameterType.IP_ADDR:
                    case ParameterType.SUBNET_MASK:
                    case ParameterType.DNS1_ADDR:
                    case ParameterType.DNS2_ADDR:
                    case ParameterType.AUTO_DNS:
                        // All network parameters are applied by one call that reads the whole
                        // parameter set, so it runs at most once per request. After a failure the
                        // flag stays false, and the next network parameter in the loop retries the
                        // call.
                        if (!handledNetworkSettings)
                        {
                            yield return new SafeIterativeTask(() => DoSetConfig_NetworkSettings(responseMsg, setConfigParams));
                            if (responseMsg.IsOk())
                            {
                                handledNetworkSettings = true;
                            }
                        }
                        break;
                    case ParameterType.DEFAULT_GATEWAY_ADDR:
                        // The gateway is set by a separate device call, and it runs once per
                        // DEFAULT_GATEWAY_ADDR entry.
                        yield return new SafeIterativeTask(() => DoSetConfig_NetworkGatewaySettings(responseMsg, setConfigParams));
                        break;
                }
            }
        }

        /// <summary>
        /// Used to set configuration Video Encoder Attributes
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected virtual IEnumerator<ITask> SetConfig_VideoEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // An encoder's settings are its imaging attributes and its codec (the media client's
            // SetConfig_VideoStream takes stream entities only).
            yield return new SafeIterativeTask(() => SetConfig_VideoImagingAndAttributes(responseMsg, setConfigParams));
        }

        // Left out of the build: SetConfig_OutputPins is built once, from OnvifUnit.EventCapsImagingAndOutputPins.cs (DeviceClientCcr.SetRelayOutputStateCcr); this copy calls a playback member that does not exist.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Used to set configuration Unit Output Pin Name
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <param name="entityCaps">The entity caps of the output pin or its parent entigy</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected IEnumerator<ITask> SetConfig_OutputPins(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps entityCaps)
        {
            // The given caps may belong to a parent entity without a pin name, so the sub-entity
            // for the GUID is looked up as a fallback.
            if (!entityCaps.Params.ContainsKey(ParameterType.PIN_NAME))
            {
                entityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
                if (!entityCaps.Params.ContainsKey(ParameterType.PIN_NAME))
                {
                    DebugTrace.Error("ONVIF", "SetConfig_OutputPins :Unable to find the PIN name in the parameters list; output configuration failed");
                    responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
                    yield break;
                }
            }

            var pinName = entityCaps.Params[ParameterType.PIN_NAME];

            var servicesToTriggerOutput = new List<string>();
            // Relay outputs are driven through every playback service URI found in the unit caps.
            foreach (var paramValue in Caps.InternalParams.Values)
            {
                if (paramValue.ParamEnum == ParameterType.PLAYBACK_SERVICE_URI)//Recordings Service has Relay Outputs
                {
                    servicesToTriggerOutput.Add(paramValue.Value);
                }
            }

            var servicesCount = servicesToTriggerOutput.Count;
            DebugTrace.Info("ONVIF", "SetConfig_OutputPins : Found " + servicesCount + " capable services to trigger the pin " + pinName);
            if (servicesCount > 0)
            {
                var pinConfigured = false;
                foreach (var operationUri in servicesToTriggerOutput)
                {
                    yield return new SafeIterativeTask(() => m_unitPlayback.SetRelayOutputState(operationUri, pinName, setConfigParams.Params.IsTrue(ParameterType.OPT_OP_PIN_STATE), responseMsg));
                    // Success on any one service is enough. A failure is cleared so that the next
                    // service starts from an OK response.
                    if (responseMsg.IsOk())
                    {
                        pinConfigured = true;
                    }
                    else
                    {
                        DebugTrace.Error("ONVIF", "SetConfig_OutputPins : Failed to configure the pin " + pinName);
                        responseMsg.ResetToOkStatus();
                    }
                }

                if (pinConfigured)
                {
                    DebugTrace.Info("ONVIF", "SetConfig_OutputPins : Changed the state the pin " + pinName);
                    // Clears any error left by a failed service that came after a successful one.
                    responseMsg.ResetToOkStatus();
                }
                else
                {
                    DebugTrace.Error("ONVIF", "SetConfig_OutputPins : All attempts to set the configuration of output pin " + pinName + " failed");
                    responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
                    yield break;
                }
            }
            else
            {
                DebugTrace.Error("ONVIF", "SetConfig_OutputPins :Unable to find a service that can trigger output configuration, output configuration failed");
                responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
            }
        }
#endif

        // Left out of the build: repeated, in a generation whose helpers exist nowhere, by DoSetConfig_NetworkSettings (OnvifUnit.NetworkSettingsAndPtzCommands.cs), which is built.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Used to set configuration on unit network settings parameters: IP_ADDR, SUBNET_MASK, DNS1_ADDR, DNS2_ADDR, auto_dns 
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected IEnumerator<ITask> SetConfig_NetworkSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Entry.");

            // This only checks that the device answers. The result is discarded, and the checks
            // below use the cached m_networkInterface, not this response.
            yield return m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces())
                .Choice(
                result =>
                { },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error("ONVIF", "SetConfig_NetworkInterfaces : Failed to query network interfaces");
                yield break;
            }

            // The interface must be known, have a hardware address and be enabled; otherwise there
            // is nothing valid to reconfigure.
            if (m_networkInterface == null || m_networkInterface.Info == null || m_networkInterface.Info.HwAddress == null || !m_networkInterface.Enabled)
            {
                DebugTrace.Warning("ONVIF", "SetConfig_NetworkInterfaces : Error in input data, network interface ignored");
                responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
                yield break;
            }

            var networkSetings = new SetNetworkInterfaces
            {
                InterfaceToken = m_networkInterface.token,
                NetworkInterface = new NetworkInterfaceSetConfiguration
                {
                    Enabled = true,
                    IPv4 = new IPv4NetworkInterfaceSetConfiguration { DHCP = setConfigParams.Params.ContainsKey(ParameterType.AUTO_DHCP) ? setConfigParams.Params.IsTrue(ParameterType.AUTO_DHCP) : m_networkInterface.IPv4.Config.DHCP }
                }
            };

            if (m_networkInterface.Info.HwAddress != null)
            {
                // MTU and link settings are copied from the current interface so that the set
                // request does not change them.
                networkSetings.NetworkInterface.MTU = m_networkInterface.Info.MTU;
            }

            if (m_networkInterface.Link != null)
            {
                networkSetings.NetworkInterface.Link = new NetworkInterfaceConnectionSetting
                {
                    AutoNegotiation = m_networkInterface.Link.AdminSettings.AutoNegotiation,
                    Speed = m_networkInterface.Link.AdminSettings.Speed,
                    Duplex = m_networkInterface.Link.AdminSettings.Duplex
                };
            }

            if (setConfigParams.Params.ContainsKey(ParameterType.IP_ADDR))
            {
                // The prefix defaults to 32 (a single host) and is overwritten below when
                // SUBNET_MASK is present.
                networkSetings.NetworkInterface.IPv4.Manual = new PrefixedIPv4Address[]
                { 
                    new PrefixedIPv4Address 
                    { 
                        Address = setConfigParams.Params[ParameterType.IP_ADDR],
                        PrefixLength = 32
                    } 
                };
            }

            if (setConfigParams.Params.ContainsKey(ParameterType.SUBNET_MASK))
            {
                try
                {
                    // Manual[0] exists only if IP_ADDR was also supplied. A subnet mask sent
                    // without an address throws here, and the catch reports that as an invalid
                    // parameter, the same as a malformed mask.
                    networkSetings.NetworkInterface.IPv4.Manual[0].PrefixLength = OnvifUnitHelpers.GetPrefixLength(setConfigParams.Params[ParameterType.SUBNET_MASK]);
                }
                catch
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
                    DebugTrace.Error("ONVIF", "SetConfig_NetworkInterfaces : SubnetMask not valid");
                    yield break;
                }
            }

            Device11SetNetworkInterfaces_Output setNetworkInterfacesResp = null;
            yield return m_deviceService.SetNetworkInterfacesCcr(networkSetings)
                .Choice(
                result =>
                {
                    setNetworkInterfacesResp = result;
                },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error("ONVIF", "SetConfig_NetworkInterfaces : Failed to configure network interface");
                yield break;
            }

            // A missing response is treated like "no reboot needed", so the driver restarts itself
            // to reconnect with the new settings. When the device reports that it must reboot, no
            // restart flag is set here.
            if (setNetworkInterfacesResp == null || !setNetworkInterfacesResp.RebootNeeded)
            {
                var restartTimerPort = new Port<DateTime>();
                // The 1 ms timer only defers setting the restart flags until after this iteration
                // resumes on the dispatcher queue. The response is cloned inside the receive so
                // the continuation reports this call's outcome.
                m_dispatcherQueue.EnqueueTimer(TimeSpan.FromMilliseconds(1), restartTimerPort);

                // A switch to DHCP means the new address is unknown, so the whole driver restarts.
                // A manual change only needs the connection reset.
                if (networkSetings.NetworkInterface.IPv4.DHCP)
                {
                    DebugTrace.Info("ONVIF", "SetConfig_NetworkInterfaces: Driver will be fully restarted while changing to DHCP !");
                    yield return Arbiter.Receive(false, restartTimerPort,
                        delegate
                        {
                            _continuationResponseMsg = responseMsg.Clone();
                            m_restartRequired = true;
                        });
                }
                else
                {
                    DebugTrace.Info("ONVIF", "SetConfig_NetworkInterfaces: Driver will be partially restarted while changing network settings!");
                    yield return Arbiter.Receive(false, restartTimerPort,
                        delegate
                        {
                            _continuationResponseMsg = responseMsg.Clone();
                            m_resetConnectionRequired = true;
                        });
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Exit.");
        }
#endif

        // Left out of the build: repeated by DoSetConfig_NetworkGatewaySettings (OnvifUnit.NetworkSettingsAndPtzCommands.cs), which is built.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Used to set configuration on Unit Default Gateway Attributes
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected IEnumerator<ITask> SetConfig_NetworkDefaultGatewaySettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkDefaultGatewaySettings: Entry.");

            if (!setConfigParams.Params.ContainsKey(ParameterType.DEFAULT_GATEWAY_ADDR))
            {
                DebugTrace.Error("ONVIF", "SetConfig_NetworkSettings: DEFAULT_GATEWAY_ADDR parameter is missing.");
                responseMsg.SetErrorInfo(StatusCode.InvalidConfig);
                yield break;
            }

            var networkGateway = new SetNetworkDefaultGateway
            {
                IPv4Address = new[] { setConfigParams.Params[ParameterType.DEFAULT_GATEWAY_ADDR] },
                IPv6Address = new string[] { }
            };

            yield return m_deviceService.SetNetworkDefaultGatewayCcr(networkGateway)
                .Choice(
                result =>
                { },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkDefaultGatewaySettings: Exit.");
        }
#endif

        /// <summary>
        /// Used internally to set configuration Video Encoder Attributes (brightness, contrast and saturation)
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="setConfigParams">Parameters to set configuration on the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        protected virtual IEnumerator<ITask> SetConfig_VideoAttributes(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_VideoAttributes: Entry.");
            
            EntityCaps currentEntityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            ParamValuePair vsToken;
            if (currentEntityCaps.InternalParams.TryGetValue(ParameterType.VideoSourceToken, out vsToken))
            {
                OnvifImagingControl imagingControl;
                m_imagingControls.TryGetValue(vsToken.Value, out imagingControl);
                if (imagingControl != null)
                {
                    // A separate response is used so that imaging failures are only logged and
                    // never fail the encoder configuration.
                    var imagingResponse = new ResponseMsg();
                    yield return new SafeIterativeTask(() => imagingControl.SetConfig(setConfigParams.Params, imagingResponse));
                    if(!imagingResponse.IsOk())
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_VideoAttributes: Error while setting configuration:\n" + imagingResponse.ResponseParams.StatusDetails);
                    }
                }
                else
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_VideoAttributes: Unable to find video imaging control for encoder" + currentEntityCaps.Guid);
                }
            }
            else
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_VideoAttributes: Unable to find video source token for encoder" + currentEntityCaps.Guid);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_VideoAttributes: Exit.");
        }

        protected virtual IEnumerator<ITask> SetConfig_PtzMotor(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            yield break;
        }

        /// <summary>
        /// Basic implementation for converting from [0-100] extension range into the drivers specific range
        /// </summary>
        public virtual double ConvertSaturation(int saturation, double drvMin, double drvMax)
        {
            // Maps 0..100 linearly onto the driver range, e.g. 50 with a range of -1..1 gives 0.
            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, drvMin, drvMax, saturation);
        }

        /// <summary>
        /// Basic implementation for converting from [0-100] extension range into the drivers specific range
        /// </summary>
        public virtual double ConvertContrast(int contrast, double drvMin, double drvMax)
        {
            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, drvMin, drvMax, contrast);
        }

        /// <summary>
        /// Basic implementation for converting from [0-100] extension range into the drivers specific range
        /// </summary>
        public virtual double ConvertBrightness(int brightness, double drvMin, double drvMax)
        {
            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, drvMin, drvMax, brightness);
        }

        /// <summary>
        /// Used by the common IDLE state for receiving UnitReady Command
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_pullPointManager != null)
            {
                yield return new SafeIterativeTask(() => m_pullPointManager.StartReceivingEvents());
            }
        }

        /// <summary>
        /// Executes ping (test device connection) command to the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ping: Entry.");

            var onvifConnectParams = m_connectParams as OnvifConnectParams;

            // With WS-UsernameToken authentication, the device clock is read through a separate
            // device client. The measured offset is stored in TimeDiff, where authentication can
            // account for clock skew.
            if (onvifConnectParams != null && m_connectParams is OnvifConnectParams && (m_connectParams as OnvifConnectParams).AuthMethod == AuthenticationMethod.UsernameToken)
            {
                var anonymousOnvifConnectParams = new OnvifConnectParams(m_connectParams);

                var anonymousUnitDevAddress = OnvifCommonHelpers.BuildDeviceServiceAddress(m_connectParams);

                SystemDateTime unitOnvifDT = null;
                using (var deviceService = new DeviceClientCcr(m_dispatcherQueue, anonymousOnvifConnectParams, anonymousUnitDevAddress, false))
                {
                    yield return deviceService.GetSystemDateAndTimeCcr(new GetSystemDateAndTime()).Choice(
                        result =>
                        {
                            unitOnvifDT = result != null ? result.SystemDateAndTime : null;
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            return;
                        });
                }

                if (unitOnvifDT != null && unitOnvifDT.UTCDateTime != null)
                {
                    DateTime? deviceTimeInUtc = ServiceHelper.ConvertOnvifDateTimeToSystemDateTime(unitOnvifDT.UTCDateTime);
                    // Offset = device UTC minus local UTC, e.g. device 12:00:05 and local 12:00:00
                    // gives +5 s. An unparsable device time gives zero.
                    TimeSpan deltaTime = deviceTimeInUtc.HasValue ? deviceTimeInUtc.Value - DateTime.UtcNow : TimeSpan.Zero;
                    (m_connectParams as OnvifConnectParams).TimeDiff = deltaTime;
                }

                // A successful time read counts as a successful ping, and the network-interface
                // check is skipped.
                if(responseMsg.IsOk())
                {
                    DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ping: Successfully synchronized time with unit during ping.");
                    DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ping: Exit.");

                    yield break;
                }
                    
                DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_Ping: Failed to synchronize time with unit during ping. Fallback to standard ping mechanism.");
                // The time-sync failure is cleared so that the standard ping below decides the
                // result.
                responseMsg.ResetToOkStatus();
            }

            NetworkInterface[] networkInterfaces = null;
            yield return m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces())
                .Choice(
                result =>
                {
                    networkInterfaces = result;
                },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            if (networkInterfaces != null && networkInterfaces.Any())
            {
                // Only the first enabled interface with info is compared with the cached one. A
                // MAC mismatch is logged but does not fail the ping.
                var respondingNic = networkInterfaces.FirstOrDefault(nic => nic != null && nic.Enabled && nic.Info != null);

                if (respondingNic != null && m_networkInterface != null && m_networkInterface.Info != null)
                {
                    if (respondingNic.Info.HwAddress != m_networkInterface.Info.HwAddress)
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("DoSendCommand_Ping: When pinging unit {0}, responding unit had a different mac address. Unit responded with mac address:{1}.", responseMsg.UnitGuid, respondingNic.Info.HwAddress));
                    }
                    else
                    {
                        DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ping: Successfully pinged and validated mac address of unit.");
                    }
                }
                else
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("DoSendCommand_Ping: Unable to validate Mac address for unit {0}, information not available in response message.", responseMsg.UnitGuid));
                }
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("DoSendCommand_Ping: Unit {0} did not return any network interface.", responseMsg.UnitGuid));
            }
                

            // Only a SOAP failure from GetNetworkInterfaces makes the ping fail; missing or
            // mismatched interfaces are only warnings.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "DoSendCommand_Ping: Unable to get a valid response to our ping request.");
            }
            else
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ping: Exit.");
            }
        }

        /// <summary>
        /// Executes reboot unit command on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_RebootUnit: Entry.");

            yield return m_deviceService.SystemRebootCcr(new SystemReboot())
                .Choice(
                result =>
                {
                    DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_RebootUnit: Successfully sent a Reboot command to the unit.");
                },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_RebootUnit: Exit.");
        }

        /// <summary>
        /// Executes start stream command on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_StartStream: Entry.");

            yield return new SafeIterativeTask(() => m_mediaClient.StartMulticastStreaming(responseMsg, sendCommandParams, m_Caps));

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_StartStream: Exit.");
        }

        /// <summary>
        /// Executes stop stream command on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_StopStream: Entry.");

            yield return new SafeIterativeTask(() => m_mediaClient.StopMulticastStreaming(responseMsg, sendCommandParams, m_Caps));

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_StopStream: Exit.");
        }

        /// <summary>
        /// Executes get stream uri command on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Entry.");

            var getUriResponse = new ParamValuePairResponse { ParamEnum = ParameterType.URI_STRING };

            EntityCaps streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            if (streamCaps != null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Requesting Stream Uri for " + streamCaps.ParentCaps.Name + ": " + streamCaps.Name + ".");

                string profileToken = string.Empty;
                if (streamCaps.InternalParams.Contains(ParameterType.Internal_ONVIF_ProfileToken))
                {
                    profileToken = streamCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value;
                }
                else
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    responseMsg.SetErrorInfo(StatusCode.InvalidConfig, "Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    yield break;
                }

                // Without a CONNECTION_TYPE the URI stays empty, and the request fails below as an
                // invalid URI.
                if (sendCommandParams.Params.Contains(ParameterType.CONNECTION_TYPE) && !string.IsNullOrEmpty(profileToken))
                {
                    var connectionType = sendCommandParams.Params.GetPairOfType(ParameterType.CONNECTION_TYPE).Value;

                    var uri = new ReferenceWrapper<string>(String.Empty);
                    if (m_mediaClient != null)
                    {
                        yield return new SafeIterativeTask(() => m_mediaClient.GetStreamUri(responseMsg, profileToken, connectionType, uri));
                    }

                    if (uri.Reference != null && Uri.IsWellFormedUriString(uri.Reference, UriKind.Absolute))
                    {
                        var dstUri = new UriBuilder(uri.Reference);
                        // For unicast connection types the host in the returned URI is replaced by
                        // the configured unit IP, since the address the device reports may not be
                        // reachable from here. Multicast URIs keep their group address.
                        if (connectionType != "multicast_udp")
                        {
                            dstUri.Host = m_connectParams.IP;
                        }

                        getUriResponse.Value = dstUri.Uri.ToString();
                    }

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Failed during GetStreamUri Soap request.");
                        yield break;
                    }
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, String.Format("DoSendCommand_GetStreamUri: Stream uri returned by unit is {0}.", getUriResponse.Value));

            var onCommand = responseMsg.ResponseParams as OnCommand;
            // An empty URI, or a response that is not an OnCommand, is reported as an error even
            // when the SOAP call succeeded.
            if (onCommand != null && !String.IsNullOrEmpty(getUriResponse.Value))
            {
                onCommand.Params.Add(getUriResponse);
                onCommand.StatusCode = StatusCode.OK;
            }
            else
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Stream uri obtained from unit is invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidConfig, "Stream uri obtained from unit is invalid.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_GetStreamUri: Exit.");
        }

        /// <summary>
        /// Executes key frame request command on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_KeyFrameRequest(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_KeyFrameRequest: Entry.");

            EntityCaps streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            
            yield return new SafeIterativeTask(() => m_mediaClient.SetSynchronizationPoint(responseMsg, sendCommandParams, streamCaps));
            
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_KeyFrameRequest: Exit.");
        }

        /// <summary>
        /// Executes one of unit playback commands on the device
        /// </summary>
        /// <param name="responseMsg">Response message object to fill with the results</param>
        /// <param name="sendCommandParams">Command parameters sent to the device</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: Entry.");

            EntityCaps streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // Playback commands may target a non-encoder entity that carries MAP_TO_ENTITY_GUID,
            // which redirects them to the encoder.
            if (streamCaps == null || streamCaps.Type != EntityType.VideoEncoder)
            {
                ParamValuePair mapToEntityGuidParam;
                if (sendCommandParams.Params.TryGetValue(ParameterType.MAP_TO_ENTITY_GUID, out mapToEntityGuidParam))
                {
                    streamCaps = Caps.GetSubEntityCapsFromGuid(new Guid(mapToEntityGuidParam.Value));
                }
            }

            ParamValuePair vsTokenPair;
            // A command without a resolvable encoder and its video source token ends here with the
            // response left untouched.
            if (streamCaps == null || streamCaps.Type != EntityType.VideoEncoder || !streamCaps.InternalParams.TryGetValue(ParameterType.VideoSourceToken, out vsTokenPair))
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: Missing elements to build the command.");
                DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: Exit.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, String.Format("DoSendCommand_UnitPlayback: Sending a command of type: {0}.", sendCommandParams.CommandType));

            if (m_unitPlayback != null)
            {
                switch(sendCommandParams.CommandType)
                {
                    case CommandType.START_STATIC_PLAYBACK:
                    case CommandType.START_TIMELINE_PLAYBACK:
                    case CommandType.START_EVENTLINE_PLAYBACK:
                    case CommandType.START_DEFAULT_PLAYBACK:
                        yield return new SafeIterativeTask(() => m_unitPlayback.Search(responseMsg, sendCommandParams, vsTokenPair.Value));
                        break;
                    case CommandType.AbortSequence:
                        yield return new SafeIterativeTask(() => m_unitPlayback.CancelSearch(responseMsg, sendCommandParams));
                        break;
                    case CommandType.CONFiGURE_RECORDING:
                        yield return new SafeIterativeTask(() => m_unitPlayback.SetupRecording(responseMsg, sendCommandParams, vsTokenPair.Value));
                        break;
                    case CommandType.GET_RECORDING_STATUS:
                        yield return new SafeIterativeTask(() => m_unitPlayback.InitializeRecording(responseMsg));
                        break;
                    case CommandType.START_RECORDING:
                    // Start and stop recording are accepted without any device call.
                    case CommandType.STOP_RECORDING:
                        break;
                    default:
                        DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: Command not supported.");
                        break;
                }

                // Playback failures are logged and cleared, so callers always receive OK from this
                // command.
                if (!responseMsg.IsOk())
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("DoSendCommand_UnitPlayback: Failed to send command of type: {0}.", sendCommandParams.CommandType));
                    responseMsg.ResetToOkStatus();
                }
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: m_unitPlayback was not initialized, unit playback must not be supported");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_UnitPlayback: Exit.");
        }

        // Left out of the build: DoSendCommand_EncoderCommand is built once, from OnvifUnit.NetworkSettingsAndPtzCommands.cs, whose callee (SendAuxiliaryCommandCcr) exists.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Handles unit specific encoder commands
        /// </summary>
        /// <param name="responseMsg">Response to update</param>
        /// <param name="sendCommandParams">Command to be sent</param>
        /// <returns>Enumerator to handle Asynchronous calls during processing</returns>
        public override IEnumerator<ITask> DoSendCommand_EncoderCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_EncoderCommand: Entry.");

            yield return new SafeIterativeTask(() => m_mediaClient.SendCommand(responseMsg, sendCommandParams, Caps));

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_EncoderCommand: Exit.");
        }
#endif
    }
}
