using System;
using System.Net;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Platform.UnitDiscovery
{
    /// <summary>A unit found by discovery, or one already in the system, as the enrolment tool lists it.</summary>
    public class DiscoveredUnit
    {
        public DiscoveredUnit(Guid id, UnitType unitType)
        {
            Id = id;
            UnitType = unitType;
        }

        public Guid Id { get; private set; }
        public UnitType UnitType { get; private set; }
        public string Name { get; set; }
        public Guid ExtensionId { get; set; }
        public string ManufacturerName { get; set; }
        public string ProductType { get; set; }
        public string HardwareVersion { get; set; }
        /// <summary>The extension's own settings of the unit (its XML).</summary>
        public string XmlConfiguration { get; set; }
        public UnitEndPointType EndPointType { get; set; }
        public IPAddress Ip { get; set; }

        /// <summary>The address as one number, for sorting units by address.</summary>
        public long IpToLong => GetIpToLong(Ip);

        /// <summary>The address's bytes read as one big-endian number (all of an IPv4 address, the first eight of an IPv6
        /// one), so that 10.0.0.2 comes after 10.0.0.1 and before 10.0.1.0; 0 for no address.</summary>
        public static long GetIpToLong(IPAddress address)
        {
            long value = 0;
            if (address != null)
            {
                byte[] bytes = address.GetAddressBytes();
                for (int i = 0; i < bytes.Length && i < 8; i++)
                    value = (value << 8) | bytes[i];
            }
            return value;
        }
        public int CommandPort { get; set; }
        public int DiscoveryPort { get; set; }
        /// <summary>The serial port's name (COM1, ...).</summary>
        public string SerialPort { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public ImageSource Icon { get; set; }
        public bool IsUnitInSystem { get; set; }
        public bool AddUnitSupported { get; set; }
        public bool ChangeCommandPortSupported { get; set; }
        public bool ChangeDiscoveryPortSupported { get; set; }
        public bool ChangeIPSupported { get; set; }
        public bool IdentifySupported { get; set; }
        public bool SupportsAudio { get; set; }
        public bool RebootSupported { get; set; }
        public bool FirmwareUpgradeSupported { get; set; }
        // Read and written by 054's enroller and camera list.
        public string SerialNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public string MacAddress { get; set; }
        /// <summary>Whether the unit takes secure connections, as the list shows it (enabled, disabled).</summary>
        public string SSLSupport { get; set; }
        public bool IsUsingSSL { get; set; }
        public int SecureCommandPort { get; set; }
        /// <summary>True when the unit asks for the least authentication it supports.</summary>
        public bool UnitSupportMinAuthentication { get; set; }
        // Set by 039's enroller for the units already in the system.
        /// <summary>The unit's key in the enrolment list (address and discovery port).</summary>
        public string UniqueId { get; set; }
        /// <summary>False to keep the unit out of the list.</summary>
        public bool ShowUnit { get; set; }
    }
}
