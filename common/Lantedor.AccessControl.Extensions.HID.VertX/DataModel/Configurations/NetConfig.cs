/*
 * Maps the unit's network file to DHCP on or off, plus a static address, mask and gateway. Read
 * and Write use the keys BOOTPROTO, IPADDR, NETMASK and GATEWAY.
 */
using System.Collections.Generic;
using System.Net;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's network settings (/etc/sysconfig/network); defaults when the unit lacks the file.</summary>
    public class NetConfig : ConfigFileBase
    {
        public NetConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/etc/sysconfig/network")
        {
            // IPAddress.Any stands for an unset value until a read, and again for any value that
            // is missing or does not parse.
            StaticIP = IPAddress.Any;
            StaticNetMask = IPAddress.Any;
            StaticGateway = IPAddress.Any;
        }

        public bool IsDHCP { get; set; }

        public IPAddress StaticIP { get; set; }

        public IPAddress StaticNetMask { get; set; }

        public IPAddress StaticGateway { get; set; }

        protected override void Read(IDictionary<string, string> values)
        {
            // Only lower-case "dhcp" turns DHCP on. "DHCP", a missing key or anything else means
            // static.
            IsDHCP = Value(values, "BOOTPROTO") == "dhcp";
            // The static values are read and written even when DHCP is on, so they survive a round
            // trip.
            StaticIP = Address(Value(values, "IPADDR"));
            StaticNetMask = Address(Value(values, "NETMASK"));
            StaticGateway = Address(Value(values, "GATEWAY"));
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            // Any setting other than DHCP is written as "static".
            yield return Pair("BOOTPROTO", IsDHCP ? "dhcp" : "static");
            yield return Pair("IPADDR", StaticIP);
            yield return Pair("NETMASK", StaticNetMask);
            yield return Pair("GATEWAY", StaticGateway);
        }

        private static IPAddress Address(string text)
        {
            IPAddress address;
            return IPAddress.TryParse(text, out address) ? address : IPAddress.Any;
        }
    }
}
