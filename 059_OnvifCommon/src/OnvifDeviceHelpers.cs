/*
 * Builds the request body for an ONVIF set-network-interface call from generic parameters, keeping
 * the interface's current link settings and MTU. BuildNetworkInterfaceSetConfiguration always
 * enables the interface and IPv4, then passes control to the IPv4 or IPv6 handler, which reads the
 * Dhcp, IpAddress and SubnetMask pairs. The handlers also write the requested address into the
 * caller's currentNetworkInterface. They seed its manual entry from the DHCP address (for IPv6,
 * also the router-advertised one), so a request that sets only the address or only the prefix
 * keeps the other half. Only the first manual address is ever read or written.
 */
using System.Linq;

using Microsoft.Ccr.Core;

using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;

using OnvifServicesLatest;
using OnvifServicesLatest.Device;

using UnitDriverBase;

using UnitDriverCommon;

namespace OnvifCommon
{
    public static class OnvifDeviceHelpers
    {
        /// <summary>
        /// When an address or mask is supplied, the chosen family's Config on
        /// currentNetworkInterface must be non-null, since the handlers dereference it without
        /// checks. Passing isIPv4 false still leaves IPv4 enabled in the request and adds an
        /// enabled IPv6 section.
        /// </summary>
        public static NetworkInterfaceSetConfiguration BuildNetworkInterfaceSetConfiguration(SetConfigParams setConfigParams, ref NetworkInterface currentNetworkInterface, bool isIPv4 = true)
        {
            NetworkInterfaceSetConfiguration newNetworkInterfaceConfig = new NetworkInterfaceSetConfiguration()
            {
                Enabled = true,
                EnabledSpecified = true,
                IPv4 = new IPv4NetworkInterfaceSetConfiguration() { Enabled = true, EnabledSpecified = true }
            };

            // The operational settings, not the administrative ones, are copied, so the request
            // repeats what the link is currently running.
            if (currentNetworkInterface.Link != null)
            {
                // Retrieve the operating setting of the interface to keep them
                newNetworkInterfaceConfig.Link = currentNetworkInterface.Link.OperSettings;
            }

            // The MTU is sent only when the device reported one. Otherwise MTUSpecified stays
            // false and the serializer leaves MTU out of the request.
            if (currentNetworkInterface.Info?.MTUSpecified ?? false)
            {
                // Retrieve the MTU of the interface to keep them
                newNetworkInterfaceConfig.MTU = currentNetworkInterface.Info.MTU;
                newNetworkInterfaceConfig.MTUSpecified = true;
            }

            if (isIPv4)
            {
                HandleIPv4ConfigParams(setConfigParams, newNetworkInterfaceConfig, ref currentNetworkInterface);
            }
            else
            {
                HandleIPv6ConfigParams(setConfigParams, newNetworkInterfaceConfig, ref currentNetworkInterface);
            }

            return newNetworkInterfaceConfig;
        }

        private static void HandleIPv4ConfigParams(SetConfigParams setConfigParams, NetworkInterfaceSetConfiguration networkSetConfigParams, ref NetworkInterface currentNetworkInterface)
        {
            // The DHCP flag is sent only when the pair exists and parses as a boolean. An
            // unparsable value leaves DHCP out of the request instead of failing.
            var dhcpPair = setConfigParams.Params.GetPairOfType(ParameterType.Dhcp);
            bool dhcpEnableFlag = false;
            if (dhcpPair != null && dhcpPair.TryGetBoolValue(ref dhcpEnableFlag))
            {
                networkSetConfigParams.IPv4.DHCP = dhcpEnableFlag;
                networkSetConfigParams.IPv4.DHCPSpecified = true;
            }

            var ipAddressPair = setConfigParams.Params.GetPairOfType(ParameterType.IpAddress);
            var subnetMaskPair = setConfigParams.Params.GetPairOfType(ParameterType.SubnetMask);

            // The manual block is built only when an address or mask is given, so a request that
            // changes only DHCP carries no manual address.
            if (ipAddressPair != null || subnetMaskPair != null)
            {
                networkSetConfigParams.IPv4.Manual = new PrefixedIPv4Address[1];
                // Seeds a new entry when the manual list is null, empty or starts with null; an
                // existing first entry is edited in place instead.
                if (currentNetworkInterface.IPv4.Config.Manual == null || currentNetworkInterface.IPv4.Config.Manual.Any() == false || currentNetworkInterface.IPv4.Config.Manual[0] == null)
                {
                    // seed the values of the current manually configured value
                    currentNetworkInterface.IPv4.Config.Manual = new PrefixedIPv4Address[1] { new PrefixedIPv4Address() };
                    if (currentNetworkInterface.IPv4.Config.FromDHCP != null)
                    {
                        // there can also be a few manual fields from ip assignment
                        currentNetworkInterface.IPv4.Config.Manual[0] = new PrefixedIPv4Address()
                        {
                            Address = currentNetworkInterface.IPv4.Config.FromDHCP.Address,
                            PrefixLength = currentNetworkInterface.IPv4.Config.FromDHCP.PrefixLength
                        };
                    }
                }

                // Example: the unit got its address with prefix 24 through DHCP and only IpAddress
                // is supplied. The manual entry then takes the new address and keeps prefix 24
                // from the seed.
                if (ipAddressPair != null)
                {
                    currentNetworkInterface.IPv4.Config.Manual[0].Address = ipAddressPair.Value;
                }

                if (subnetMaskPair != null)
                {
                    currentNetworkInterface.IPv4.Config.Manual[0].PrefixLength = MsgHelpers.ConvertFromSubnetMaskToPrefixLenghtNotation(subnetMaskPair.Value);
                }
                // The edited entry becomes the request's single manual address, so afterwards
                // currentNetworkInterface shows what was sent.
                networkSetConfigParams.IPv4.Manual[0] = currentNetworkInterface.IPv4.Config.Manual[0];
            }
        }

        private static void HandleIPv6ConfigParams(SetConfigParams setConfigParams, NetworkInterfaceSetConfiguration networkSetConfigParams, ref NetworkInterface currentNetworkInterface)
        {
            networkSetConfigParams.IPv6 = new IPv6NetworkInterfaceSetConfiguration() { Enabled = true, EnabledSpecified = true };

            var dhcpPair = setConfigParams.Params.GetPairOfType(ParameterType.Dhcp);
            bool dhcpEnableFlag = false;
            if (dhcpPair != null && dhcpPair.TryGetBoolValue(ref dhcpEnableFlag))
            {
                // True maps to Auto and false to Off; no other IPv6 DHCP mode is ever produced
                // here.
                networkSetConfigParams.IPv6.DHCP = dhcpEnableFlag ? IPv6DHCPConfiguration.Auto : IPv6DHCPConfiguration.Off;
                networkSetConfigParams.IPv6.DHCPSpecified = true;
            }

            var ipAddressPair = setConfigParams.Params.GetPairOfType(ParameterType.IpAddress);
            var subnetMaskPair = setConfigParams.Params.GetPairOfType(ParameterType.SubnetMask);

            if (ipAddressPair != null || subnetMaskPair != null)
            {
                networkSetConfigParams.IPv6.Manual = new PrefixedIPv6Address[1];
                if (currentNetworkInterface.IPv6.Config.Manual == null || currentNetworkInterface.IPv6.Config.Manual.Any() == false || currentNetworkInterface.IPv6.Config.Manual[0] == null)
                {
                    currentNetworkInterface.IPv6.Config.Manual = new PrefixedIPv6Address[1] { new PrefixedIPv6Address() };
                    // The first DHCP address is preferred. If FromDHCP is null or empty, the first
                    // router-advertised address is used. If neither yields an address, the manual
                    // entry stays blank apart from the values set below.
                    if (currentNetworkInterface.IPv6.Config.FromDHCP != null || currentNetworkInterface.IPv6.Config.FromRA != null)
                    {
                        // there can also be a few manually configured fields from ip assignment
                        PrefixedIPv6Address currentIpv6Address = (currentNetworkInterface.IPv6.Config.FromDHCP?.FirstOrDefault() ?? currentNetworkInterface.IPv6.Config.FromRA?.FirstOrDefault());
                        if (currentIpv6Address != null)
                        {
                            currentNetworkInterface.IPv6.Config.Manual[0] = new PrefixedIPv6Address()
                            {
                                Address = currentIpv6Address.Address,
                                PrefixLength = currentIpv6Address.PrefixLength
                            };
                        }
                    }
                }

                if (ipAddressPair != null)
                {
                    currentNetworkInterface.IPv6.Config.Manual[0].Address = ipAddressPair.Value;
                }

                // Expects prefix length
                if (subnetMaskPair != null)
                {
                    int prefixLength;
                    // Accepts a bare number such as "64", or a value whose first six characters
                    // are skipped, so "prefix64" gives 64. Any other form makes int.Parse throw a
                    // FormatException, which is not caught here.
                    int prefixLenAsInt = int.TryParse(subnetMaskPair.Value, out prefixLength) ? prefixLength : int.Parse(subnetMaskPair.Value.Substring("prefix".Length));
                    currentNetworkInterface.IPv6.Config.Manual[0].PrefixLength = prefixLenAsInt;
                }

                networkSetConfigParams.IPv6.Manual[0] = currentNetworkInterface.IPv6.Config.Manual[0];
            }
        }
    }
}
