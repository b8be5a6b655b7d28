/*
 * Reports a unit's playback search results and playback stream location to the host as events, and
 * reads the unit's network interfaces into its capabilities configuration. Each SendBack method
 * builds one OnEvent and hands it to m_driverCallbacks under the unit's GUID. SendBackSequences
 * also advances the search session's RecordingNumber, which indexes each sequence's parameters
 * across successive calls for the same session. The two Validate methods are CCR iterators that
 * yield one GetNetworkInterfaces call to the device service. They then write the address, DHCP
 * flag and mask values into m_capsBuilder's capabilities and keep the chosen card in
 * m_networkInterface. They report problems by setting error info on the ResponseMsg they are given
 * rather than throwing, so a caller learns the outcome only from that message.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFProfileG.Playback;
using TrackKey = ONVIFProfileG.Playback.Track.TrackKey;
using ONVIFUnitDriver.CapabilitiesHelpers;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesSoap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IPAddress = System.Net.IPAddress;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    public partial class OnvifUnit :
      AbstractUnit, IProfileGCallbacks
    {
        /// <summary>
        /// Sends one batch of search results. Only sequences that PartOf places within the
        /// session's start and end time are included. An empty or fully filtered batch still sends
        /// an event carrying just the query id and the end-of-list switch.
        /// </summary>
        public void SendBackSequences(
          SearchSession searchSession,
          bool fEndOfList,
          params RecordingSequence[] sequences)
        {
            OnEvent onEvent = new OnEvent(EventType.SendSequenceData, searchSession.EntityGuid);
            onEvent.Params.UpdateOrAdd(ParameterType.GUID, searchSession.QueryContextId);
            // The numbering continues from the session's current count, so batches never reuse an
            // index. For example, if RecordingNumber is 4 and two sequences pass the filter, they
            // get indices 5 and 6, and the next batch starts at 7.
            foreach (RecordingSequence sequence in sequences.Where<RecordingSequence>(sequence => OnvifPlaybackHelpers.PartOf(sequence, searchSession.StartTime, searchSession.EndTime)))
            {
                ++searchSession.RecordingNumber;
                onEvent.Params.Add(new ParamValuePair(ParameterType.TIMESTAMP, searchSession.RecordingNumber, OnvifPlaybackHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequence.Start)));
                onEvent.Params.Add(new ParamValuePair(ParameterType.TIMESTAMP_1, searchSession.RecordingNumber, OnvifPlaybackHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequence.End)));
                TrackKey trackKey = new TrackKey(searchSession.VideoSourceToken, sequence.RecordingToken, sequence.TrackToken);
                // The channel name packs the track key and the sequence's time span as
                // "key;start-end", using the default string forms of the key and the two times.
                string channelName = string.Format("{0};{1}-{2}", trackKey, sequence.Start, sequence.End);
                onEvent.Params.Add(new ParamValuePair(ParameterType.VIDEO_CHANNEL_NAME, searchSession.RecordingNumber, channelName));
            }
            // Added after the loop, so the flag arrives in the same event as the last sequences of
            // the batch.
            onEvent.Params.UpdateOrAdd(ParameterType.SWITCH, fEndOfList);
            this.m_driverCallbacks.SendBackEvent(this.m_unitGuid, onEvent);
        }

        /// <summary>
        /// When fIsOk is false, the event carries only the SWITCH_0 flag; the uri, track and custom
        /// request are added only on success.
        /// </summary>
        public void SendBackRecordingStreamUri(
          Guid entityGuid,
          string recordingStreamUri,
          string recordingStreamTrack,
          string customPlayRequest,
          bool fIsOk)
        {
            OnEvent onEvent = new OnEvent(EventType.PlaybackStreamInfo, entityGuid);
            onEvent.Params.UpdateOrAdd(ParameterType.SWITCH_0, fIsOk);
            if (fIsOk)
            {
                onEvent.Params.UpdateOrAdd(ParameterType.CERTIFICATE_FILE_EXTENSION, recordingStreamUri);
                onEvent.Params.UpdateOrAdd(ParameterType.CERTIFICATE_FILE, recordingStreamTrack);
                onEvent.Params.UpdateOrAdd(ParameterType.NAME, customPlayRequest);
            }
            this.m_driverCallbacks.SendBackEvent(this.m_unitGuid, onEvent);
        }

        /// <summary>
        /// Picks the first enabled card that has an IPv4 configuration and publishes its address
        /// and mask. Either the DHCP-assigned address is used, or the first parseable manual
        /// address is used.
        /// </summary>
        private IEnumerator<ITask> ValidateIPv4Interface(ResponseMsg responseMsg)
        {
            NetworkInterface[] networkInterfaces = null;
            // Choice runs exactly one handler. On a failed call networkInterfaces stays null, the
            // fault is recorded in responseMsg, and the code below still runs.
            yield return this.m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice<NetworkInterface[], Exception>(result => networkInterfaces = result, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            GenericParamValuePairContainer<ParamValuePair, ParameterType> capabilities = this.m_capsBuilder.Configuration.Capabilities;
            ParameterType paramName = ParameterType.SWITCH_2;
            NetworkInterface[] interfacesForIPv6 = networkInterfaces;
            int anyIPv6Config;
            if (interfacesForIPv6 == null)
            {
                anyIPv6Config = 0;
            }
            else
            {
                // This is set whatever happens next: true if any card carries an IPv6
                // configuration, and false when the call failed or returned nothing.
                anyIPv6Config = interfacesForIPv6.Any<NetworkInterface>(nic => nic?.IPv6?.Config != null) ? 1 : 0;
            }
            capabilities.UpdateOrAdd(paramName, anyIPv6Config != 0);
            NetworkInterface[] interfacesForIPv4 = networkInterfaces;
            NetworkInterface enabledInterface;
            if (interfacesForIPv4 == null)
            {
                enabledInterface = null;
            }
            else
            {
                enabledInterface = interfacesForIPv4.FirstOrDefault<NetworkInterface>(nic => nic.Enabled && nic.IPv4 != null && nic.IPv4.Config != null);
            }
            NetworkInterface networkInterface = enabledInterface;
            IPAddress ipAddress = null;
            // Both a matching card and a still-successful response are needed. An earlier SOAP
            // fault therefore always ends in the "no enabled network interface" error.
            if (networkInterface != null && responseMsg.IsOk())
            {
                this.m_networkInterface = networkInterface;
                bool DHCP = networkInterface.IPv4.Config.DHCP;
                this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CHECK, DHCP);
                // The DHCP branch needs the FromDHCP address to be present and to parse. ipAddress
                // is only used to test the parse, and the address is stored as the device reported
                // it.
                if (DHCP && networkInterface.IPv4.Config.FromDHCP != null && !string.IsNullOrEmpty(networkInterface.IPv4.Config.FromDHCP.Address) && IPAddress.TryParse(networkInterface.IPv4.Config.FromDHCP.Address, out ipAddress) && ipAddress != null)
                {
                    this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_NAME, networkInterface.IPv4.Config.FromDHCP.Address);
                    IPAddress networkSubnetAddress = MsgHelpers.ConvertFromPrefixLenghtToSubnetMaskNotation(networkInterface.IPv4.Config.FromDHCP.PrefixLength);
                    this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_FRIENDLY_NAME, networkSubnetAddress.ToString());
                }
                else if (!DHCP && networkInterface.IPv4.Config.Manual != null)
                {
                    // Entries with an empty or unparseable address are skipped, and only the first
                    // valid manual address is used.
                    PrefixedIPv4Address prefixedIpV4Address = networkInterface.IPv4.Config.Manual.FirstOrDefault<PrefixedIPv4Address>(item => !string.IsNullOrEmpty(item.Address) && IPAddress.TryParse(item.Address, out ipAddress) && ipAddress != null);
                    if (prefixedIpV4Address != null)
                    {
                        this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_NAME, prefixedIpV4Address.Address);
                        IPAddress networkSubnetAddress = MsgHelpers.ConvertFromPrefixLenghtToSubnetMaskNotation(prefixedIpV4Address.PrefixLength);
                        this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_FRIENDLY_NAME, networkSubnetAddress.ToString());
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "DHCP is disabled but cannot found a manual address.");
                        DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1]
                        {
              "GetNetworkSettingsCaps: DHCP is disabled but cannot found a manual address."
                        });
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "No DHCP or manual address found.");
                    DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1]
                    {
            "GetNetworkSettingsCaps: No DHCP or manual address found."
                    });
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "No enabled network interface card with IPv4 configuration found.");
                DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1]
                {
          "GetNetworkSettingsCaps: No enabled network interface card with IPv4 configuration found."
                });
            }
        }

        /// <summary>
        /// Picks the first enabled card with an IPv6 configuration. Among its addresses, it looks
        /// for the one the driver connected to (m_connectParams.IP), checking sources in order:
        /// DHCP, then router advertisement (FromRA), then manual. CHECK is true only when the
        /// matched address came from DHCP or RA.
        /// </summary>
        private IEnumerator<ITask> ValidateIPv6Interface(ResponseMsg responseMsg)
        {
            NetworkInterface networkInterface = null;
            // Here the card is chosen inside the success handler, so a failed call leaves
            // networkInterface null.
            yield return this.m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice<NetworkInterface[], Exception>(result => networkInterface = result == null ? null : result.FirstOrDefault<NetworkInterface>(nic => nic.Enabled && nic.IPv6 != null && nic.IPv6.Config != null), exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            GenericParamValuePairContainer<ParamValuePair, ParameterType> capabilities = this.m_capsBuilder.Configuration.Capabilities;
            ParameterType paramName = ParameterType.SWITCH_2;
            // Unlike the IPv4 path, SWITCH_2 is set to true regardless of the device's answer.
            capabilities.UpdateOrAdd(paramName, true);
            IPAddress connectParamsIpAddress;
            // The connection IP must parse as an address; otherwise this falls to the "no enabled
            // IPv6 card" error, even if the card exists.
            if (networkInterface != null && responseMsg.IsOk() && IPAddress.TryParse(this.m_connectParams.IP, out connectParamsIpAddress))
            {
                this.m_networkInterface = networkInterface;
                if (!networkInterface.IPv6.Enabled)
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "IPv6 network interface is disabled.");
                    DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1] { "GetNetworkSettingsCaps: IPv6 network interface is disabled." });
                }
                else
                {
                    PrefixedIPv6Address ipv6Address = null;
                    bool DHCP = false;
                    // The FromDHCP and FromRA lists are consulted only while the card's IPv6 DHCP
                    // setting is not Off.
                    if (networkInterface.IPv6.Config.DHCP != IPv6DHCPConfiguration.Off && networkInterface.IPv6.Config.FromDHCP != null)
                    {
                        PrefixedIPv6Address prefixedIpV6Address = networkInterface.IPv6.Config.FromDHCP.FirstOrDefault<PrefixedIPv6Address>();
                        ipv6Address = prefixedIpV6Address;
                        // Only the first entry of each list is compared. The comparison is a
                        // string match between the parsed connection IP's ToString form and the
                        // address text the device reported. For example, "fe80::1" matches
                        // "fe80::1", but a differently written form of the same address does not.
                        if (prefixedIpV6Address != null && OnvifUnit.ValidateOnvifIpAddress(ipv6Address.Address) && connectParamsIpAddress.ToString().Equals(ipv6Address.Address))
                        {
                            DebugTrace.Info("ONVIF", this.m_unitGuid, new string[1] { string.Format("ONVIFUnit::ValidateIPv6Interface: FromDHCP address was taken {0}", ipv6Address.Address) });
                            DHCP = true;
                        }
                    }
                    // DHCP doubles as a "found" flag here, so FromRA is tried only when the DHCP
                    // list gave no match.
                    if (!DHCP && networkInterface.IPv6.Config.DHCP != IPv6DHCPConfiguration.Off && networkInterface.IPv6.Config.FromRA != null)
                    {
                        PrefixedIPv6Address prefixedIpV6Address = networkInterface.IPv6.Config.FromRA.FirstOrDefault<PrefixedIPv6Address>();
                        ipv6Address = prefixedIpV6Address;
                        if (prefixedIpV6Address != null && OnvifUnit.ValidateOnvifIpAddress(ipv6Address.Address) && connectParamsIpAddress.ToString().Equals(ipv6Address.Address))
                        {
                            DebugTrace.Info("ONVIF", this.m_unitGuid, new string[1] { string.Format("ONVIFUnit::ValidateIPv6Interface: FromRA address was taken {0}", ipv6Address.Address) });
                            DHCP = true;
                        }
                    }
                    // A manual match leaves DHCP false, which is also its starting value.
                    if (!DHCP && networkInterface.IPv6.Config.Manual != null)
                    {
                        PrefixedIPv6Address prefixedIpV6Address = networkInterface.IPv6.Config.Manual.FirstOrDefault<PrefixedIPv6Address>();
                        ipv6Address = prefixedIpV6Address;
                        if (prefixedIpV6Address != null && OnvifUnit.ValidateOnvifIpAddress(ipv6Address.Address) && connectParamsIpAddress.ToString().Equals(ipv6Address.Address))
                        {
                            DebugTrace.Info("ONVIF", this.m_unitGuid, new string[1] { string.Format("ONVIFUnit::ValidateIPv6Interface: Manual address was taken {0}", ipv6Address.Address) });
                            DHCP = false;
                        }
                    }
                    // ipv6Address holds the first entry of the last list examined, whether or not
                    // it matched. The error below is raised only when every list tried was empty
                    // or absent.
                    if (ipv6Address != null)
                    {
                        this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CHECK, DHCP);
                        this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_NAME, ipv6Address.Address);
                        this.m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.CERTIFICATE_FRIENDLY_NAME, string.Format("0.0.0.{0}", ipv6Address.PrefixLength));
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "No DHCP or manual address found.");
                        DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1] { "GetNetworkSettingsCaps: No DHCP or manual address found." });
                    }
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "No enabled network interface card with IPv6 configuration found.");
                DebugTrace.Error("ONVIF", this.m_unitGuid, new string[1] { "GetNetworkSettingsCaps: No enabled network interface card with IPv6 configuration found." });
            }
        }

        /// <summary>
        /// True only for a non-empty string that IPAddress.TryParse accepts; the parsed value is
        /// discarded.
        /// </summary>
        private static bool ValidateOnvifIpAddress(string onvifAddress)
        {
            IPAddress ipAddress;
            return !string.IsNullOrEmpty(onvifAddress) && IPAddress.TryParse(onvifAddress, out ipAddress);
        }
    }
}
