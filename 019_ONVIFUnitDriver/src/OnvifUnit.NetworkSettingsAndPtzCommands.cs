/*
 * Applies network interface, hostname and default gateway settings to an ONVIF device, and
 * forwards auxiliary encoder commands and PTZ or lens commands. Each operation is a CCR iterator
 * that yields device service calls. Service failures are recorded on the shared ResponseMsg
 * through SoapFaultHelper, and later steps check responseMsg.IsOk() to decide whether to continue,
 * retry or stop. PTZ and lens commands are routed by the entity's video source token to per-source
 * control objects held in m_ptz and m_lensControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using static Microsoft.Ccr.Core.CcrServiceBase;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFProfileG.Playback;
using ONVIFUnitDriver.Ptz;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using UnitDriverBase;
using Cameras.Common.Parameters;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace ONVIFUnitDriver
{
    public partial class OnvifUnit : AbstractUnit, IProfileGCallbacks
    {
        #region SET
        /// <summary>
        /// Pushes the built interface configuration to the device, then optionally reports the
        /// resulting IPv6 address and sets the hostname; all outcomes are reported through
        /// responseMsg rather than a return value.
        /// </summary>
        private IEnumerator<ITask> DoSetConfig_NetworkSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Entry.");
            bool rebootNeeded = false;

            // m_networkInterface is passed by ref, so the builder may replace it, and the token
            // sent below and the IPv6 config read later come from whatever it leaves there.
            var networkConfig = OnvifDeviceHelpers.BuildNetworkInterfaceSetConfiguration(setConfigParams, ref m_networkInterface, m_connectParams.IsIPv4);
            
            // Exactly one Choice branch runs: success stores the device's RebootNeeded flag,
            // failure marks responseMsg through the SOAP fault handler.
            yield return m_deviceService.SetNetworkInterfacesCcr(new SetNetworkInterfaces
                    {
                        InterfaceToken = m_networkInterface.token,
                        NetworkInterface = networkConfig
                    })
                .Choice(result => { rebootNeeded = result.RebootNeeded; },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));


            // rebootNeeded can only become true on the success branch, so the failure check below
            // is reached only when the device did not ask for a reboot; a successful call without
            // reboot simply continues.
            if (rebootNeeded)
            {
                ((OnSetConfigParams)responseMsg.ResponseParams).StreamNeedsToBeRestarted = true;
                DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Network configuration successful. Streams need to be restarted.");  
            }
            else if (responseMsg.IsOk() == false)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Unable to change network settings.");
                yield break;
            }

            #region IPv6
            var ipv6Addrparam = setConfigParams.Params.GetPairOfType(ParameterType.NetwIPv6_Dhcp);
            bool ipv6Ordhcp = false;
            
            // The IPv6 address is reported only when the DHCP parameter is present and parses as a
            // bool, the connection is not IPv4, and the interface has an IPv6 config.
            if( ipv6Addrparam != null && ipv6Addrparam.TryGetBoolValue( ref ipv6Ordhcp ) && !m_connectParams.IsIPv4 && m_networkInterface.IPv6.Config != null )
            {
                // Notify if dhcp address is different than expected
                PrefixedIPv6Address ipv6Addr = null;
                // With DHCP requested the first DHCP-assigned address is used, otherwise the first
                // manual address; an empty list leaves ipv6Addr null and nothing is reported.
                if (ipv6Ordhcp && m_networkInterface.IPv6.Config.FromDHCP != null)
                {
                    ipv6Addr = m_networkInterface.IPv6.Config.FromDHCP.FirstOrDefault();
                }
                else if (!ipv6Ordhcp && m_networkInterface.IPv6.Config.Manual != null)
                {
                    ipv6Addr = m_networkInterface.IPv6.Config.Manual.FirstOrDefault();
                }
                if (ipv6Addr != null && ValidateOnvifIpAddress(ipv6Addr.Address))
                {
                    // The new address is sent back as a string event so the caller can learn where
                    // the unit now lives.
                    var onEvent = new OnEvent(EventType.StringEvent,
                                              UnitGuid);

                    onEvent.Params.UpdateOrAdd(ParameterType.StringEvent_Value, ipv6Addr.Address);
                    DebugTrace.Info("ONVIF", this.UnitGuid,
                        "Send OmniCommand for SetDirectoryConfig Network_DHCPIpAddress");
                    m_driverCallbacks.SendBackEvent(this.UnitGuid, onEvent);
                    // This overrides the OK status, so the caller treats the unit as needing a
                    // reconnection at the new address.
                    responseMsg.SetErrorInfo(StatusCode.UnitNeedsReconnection,
                            "SetConfig_NetworkSettings: Switched to DHCP, unit needs to reconnect.");
                }
            }
            #endregion

            #region Hostname
            string hostname;
            // The hostname is sent only when the parameter is non-empty; a null or empty value
            // skips the call.
            if( string.IsNullOrEmpty(hostname = setConfigParams.Params.GetValue(ParameterType.Network_Hostname)) == false)
            {

                // A hostname failure is recorded on responseMsg, but the method still reaches its
                // exit trace.
                yield return m_deviceService.SetHostnameCcr(new SetHostname { Name = hostname })
                    .Choice(EmptyHandler<SetHostnameResponse>, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }
            #endregion

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Exit.");
        }

        /// <summary>
        /// Reads the current default gateway first so the address family not being changed can be
        /// sent back unchanged.
        /// </summary>
        private IEnumerator<ITask> DoSetConfig_NetworkGatewaySettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Entry.");

            OnvifServicesLatest.NetworkGateway networkGateway = null;
            // A null result and a failed call both leave networkGateway null, which leads to the
            // InvalidParameter error below.
            yield return m_deviceService.GetNetworkDefaultGatewayCcr(new GetNetworkDefaultGateway())
               .Choice(result => { networkGateway = result != null ? result.NetworkGateway : null; },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (networkGateway != null)
            {
                // A one-element array holds the new gateway address and is reused for whichever
                // family the connection uses.
                string[] ipv4Addresses = { string.Empty };
                ParamValuePair pair = setConfigParams.Params.GetPairOfType(ParameterType.DEFAULT_GATEWAY_ADDR);
                // Without a DEFAULT_GATEWAY_ADDR parameter nothing is sent and the method ends
                // with the status left as it was.
                if (pair != null)
                {
                    ipv4Addresses[0] = pair.Value;
                    bool isIPv4 = m_connectParams.IsIPv4;
                    // For an IPv4 connection the new value goes in IPv4Address and the current
                    // IPv6 gateways are kept; for an IPv6 connection the new value goes in
                    // IPv6Address and the current IPv4 gateways are kept.
                    yield return m_deviceService.SetNetworkDefaultGatewayCcr(new SetNetworkDefaultGateway
                    {
                        IPv4Address = (isIPv4 ? ipv4Addresses : networkGateway.IPv4Address),
                        IPv6Address = (isIPv4 ? networkGateway.IPv6Address : ipv4Addresses)
                    }).Choice(EmptyHandler<SetNetworkDefaultGatewayResponse>, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    if (responseMsg.IsOk() == false)
                    {
                        // Retry path: if the first attempt failed and the device has an IPv6
                        // gateway, the status is reset and the new value is sent as IPv4 together
                        // with only the first current IPv6 gateway.
                        if (networkGateway.IPv6Address != null && networkGateway.IPv6Address.Any())
                        {
                            responseMsg.ResetToOkStatus();
                            yield return m_deviceService.SetNetworkDefaultGatewayCcr(new SetNetworkDefaultGateway
                            {
                                IPv4Address = ipv4Addresses,
                                IPv6Address = new string[] { networkGateway.IPv6Address[0] },
                            }).Choice(EmptyHandler<SetNetworkDefaultGatewayResponse>, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                    }
                    // Reached after one or two attempts; any remaining failure is replaced with
                    // InvalidParameter so the caller sees a single gateway error.
                    if (responseMsg.IsOk() == false)
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Unable to set Network Default Gateway.");
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Unable to set Network Default Gateway.");
                        yield break;
                    }
                }

                ipv4Addresses = null;
            }
            else
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Unable to get current Network Default Gateway.");
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Unable to get current Network Default Gateway.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "SetConfig_NetworkSettings: Exit.");
        }
        #endregion

        #region COMMANDS
        /// <summary>
        /// Sends an auxiliary encoder command
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_EncoderCommand(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            // Forwards the Extern_AuxCommand_Code parameter value unchanged as the device's
            // auxiliary command string.
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_EncoderCommand: Entry.");
            ParamValuePair auxCommand;
            sendCommandParams.Params.TryGetValue(ParameterType.Extern_AuxCommand_Code, out auxCommand);
            var auxCmd = new OnvifServicesLatest.Device.SendAuxiliaryCommand { AuxiliaryCommand = auxCommand.Value };
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_EncoderCommand: Sending: " + auxCommand.Value);

            yield return m_deviceService.SendAuxiliaryCommandCcr(auxCmd).Choice(EmptyHandler<SendAuxiliaryCommandResponse>, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // A failure carrying an exception is rewritten as UnknownError with the command and
            // exception message; a failure without an exception keeps the status set by the fault
            // handler.
            if(!responseMsg.IsOk() && (responseMsg.Exception != null) )
            {
                string exceptionMessage = responseMsg.Exception.Message;
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "DoSendCommand_EncoderCommand Send Auxiliary encoder command:" + auxCommand.Value + " FAILURE.\r\n" + exceptionMessage);
            }
        }

        /// <summary>
        /// Handle PTZ and lens control commands
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ptz: Entry.");

            //Retrieve the requested entity caps to get the video source token
            var entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            ParamValuePair pair;
            // Without a token the command is dropped and responseMsg is left untouched, so the
            // caller sees no error.
            if ((entityCaps == null) || (entityCaps.InternalParams == null) || !entityCaps.InternalParams.TryGetValue(ParameterType.VideoSourcesToken, out pair))
            {
                DebugTrace.Error("ONVIF", m_unitGuid, string.Format("DoSendCommand_Ptz: Failed to retrieve Video Source token for this entity: {0}.", sendCommandParams.EntityGuid));
                yield break;
            }

            IOnvifPtz ptzControl = null;
            // A missing PTZ control is only a warning because lens commands can still be handled
            // below.
            if ((m_ptz == null) || !m_ptz.TryGetValue(pair.Value, out ptzControl) || (ptzControl == null))
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_Ptz: PTZ command received but no PTZ present.");
            }

            OnvifLensControl lensControl = null;
            if(m_lensControl != null)
            {
                // lensControl stays null when no lens control exists for this token, and lens
                // commands are then silently ignored.
                m_lensControl.TryGetValue(pair.Value, out lensControl);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, string.Format("DoSendCommand_Ptz: Sending command of type: {0}.", sendCommandParams.CommandType));
            // Every command goes to at most one handler, and the selected control object receives
            // the same responseMsg to report its outcome.
            switch (sendCommandParams.CommandType)
            {
                case CommandType.SpecificCommand:
                    ParamValuePair param;
                    Int32 value = 0;
                    // A specific command runs only if its code parameter exists and parses as an
                    // int; otherwise nothing is sent.
                    if( sendCommandParams.Params.TryGetValue( ParameterType.Extern_PTZSpecificCommand_Code, out param ) && (param.TryGetIntValue( ref value )))
                    {
                        switch ((PTZSpecificCommandCode)value)
                        {
                            // Focus, Iris, Zoom and Aperture codes go to lens control; every other
                            // specific code goes to the PTZ control.
                            case PTZSpecificCommandCode.Focus:
                            case PTZSpecificCommandCode.Iris:
                            case PTZSpecificCommandCode.Zoom:
                            case PTZSpecificCommandCode.Aperture:
                                if (lensControl != null)
                                    yield return new SafeIterativeTask(() => lensControl.ExecuteLensControlCommand(responseMsg, sendCommandParams));
                                break;
                            default:
                                if (ptzControl != null)
                                    yield return new SafeIterativeTask(() => ptzControl.ExecutePtzCommand(responseMsg, sendCommandParams));
                                break;
                        }
                    }
                    break;
                // OnUnitStopPTZ is routed to lens control together with the stop-focus, stop-iris
                // and stop-zoom commands.
                case CommandType.OnUnitStopPTZ:
                case CommandType.StopFocus:
                case CommandType.StopIris:
                case CommandType.StopZoom:
                    if (lensControl != null)
                        yield return new SafeIterativeTask(() => lensControl.ExecuteLensControlCommand(responseMsg, sendCommandParams));
                    break;
                // Any other command type goes to the PTZ control when one exists.
                default:
                    if (ptzControl != null)
                        yield return new SafeIterativeTask(() => ptzControl.ExecutePtzCommand(responseMsg, sendCommandParams));
                    break;
            }


            // A failure is logged and then reset to OK, so the caller never receives an error
            // status from a PTZ or lens command.
            if (responseMsg.IsOk() == false)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                responseMsg.ResetToOkStatus();
                yield break;
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ptz: Exit.");
        }

        #endregion
    }
}
