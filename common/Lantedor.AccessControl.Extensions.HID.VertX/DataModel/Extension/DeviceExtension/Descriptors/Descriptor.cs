using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>
    /// What the platform knows of one VertX unit: its network settings, credentials, firmware, readers
    /// and the EEPROM values asked of its boards. XmlData is the form the unit entity stores.
    /// </summary>
    public class Descriptor : IDeviceExtensionDescriptor, ICloneable
    {
        /// <summary>The EEPROM values wanted on one interface board, by address.</summary>
        public class EEPROMInterface
        {
            public EEPROMInterface(BoardType interfaceType, int interfaceId)
            {
                InterfaceType = interfaceType;
                InterfaceID = interfaceId;
                Settings = new SortedDictionary<ushort, ushort>();
            }

            public BoardType InterfaceType { get; private set; }

            public int InterfaceID { get; private set; }

            public SortedDictionary<ushort, ushort> Settings { get; private set; }
        }

        private readonly Dictionary<Tuple<BoardType, int>, EEPROMInterface> m_eeprom = new Dictionary<Tuple<BoardType, int>, EEPROMInterface>();
        private readonly Dictionary<Tuple<BoardType, int, ushort>, ushort> m_a2dValues = new Dictionary<Tuple<BoardType, int, ushort>, ushort>();

        public Descriptor()
        {
            StaticIPAddress = IPAddress.Any;
            NetMaskIP = IPAddress.Any;
            GatewayIP = IPAddress.Any;
            Username = "admin";
            Readers = new ReaderDescriptor[0];
            EnabledCommunicationProtocols = CommunicationProtocols.Http;
        }

        public string UniqueID { get; set; }
        public string Nickname { get; set; }
        public string SerialNumber { get; set; }
        public string PhysicalAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public string CertificateID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string WebAdminPassword { get; set; }
        public string SharedSeed { get; set; }
        public string TranslatedHostAddress { get; set; }
        public string DHCPNameResolution { get; set; }
        public bool SecureMode { get; set; }
        public bool IsDHCP { get; set; }
        public bool IsEncrypted { get; set; }
        public bool IsEdgeEvo { get; set; }
        public bool IsEvo { get; set; }
        public bool MonitorACFailed { get; set; }
        public bool MonitorBatFailed { get; set; }
        public bool InterfaceDiscoveryRequired { get; set; }
        public bool UnsafeProtocolToggleRequired { get; set; }
        public int ControlPort { get; set; }
        public int DiscoveryPort { get; set; }
        public IPAddress StaticIPAddress { get; set; }
        public IPAddress NetMaskIP { get; set; }
        public IPAddress GatewayIP { get; set; }
        public CommunicationProtocols EnabledCommunicationProtocols { get; set; }

        /// <summary>The readers found on the unit's boards (not part of XmlData).</summary>
        public ReaderDescriptor[] Readers { get; set; }

        public string StaticIP => StaticIPAddress.ToString();

        public string NetMask => NetMaskIP.ToString();

        /// <summary>The MAC address without separators, as the unit's files name it.</summary>
        public string MacAddressShort => (PhysicalAddress ?? string.Empty).Replace(":", string.Empty).Replace("-", string.Empty).ToUpperInvariant();

        public bool IsMacAddressValid => MacAddressShort.Length == 12 && MacAddressShort.All(Uri.IsHexDigit) && MacAddressShort != "000000000000";

        /// <summary>The descriptor as the unit entity stores it; setting it takes every value it names.</summary>
        public string XmlData
        {
            get
            {
                var root = new XElement("VertXDescriptor");
                foreach (var property in XmlProperties())
                {
                    var value = property.GetValue(this);
                    if (value != null)
                        root.Add(new XElement(property.Name, Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
                foreach (var eeprom in m_eeprom.Values)
                {
                    foreach (var setting in eeprom.Settings)
                        root.Add(new XElement("Eeprom", new XAttribute("Type", eeprom.InterfaceType), new XAttribute("Interface", eeprom.InterfaceID),
                            new XAttribute("Address", setting.Key), new XAttribute("Value", setting.Value)));
                }
                return root.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                var root = XElement.Parse(value);
                foreach (var property in XmlProperties())
                {
                    var element = root.Element(property.Name);
                    if (element == null)
                        continue;
                    property.SetValue(this, property.PropertyType == typeof(IPAddress)
                        ? IPAddress.Parse(element.Value)
                        : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Value));
                }
                m_eeprom.Clear();
                foreach (var element in root.Elements("Eeprom"))
                {
                    SetEEPROMSetting((BoardType)Enum.Parse(typeof(BoardType), (string)element.Attribute("Type")), (int)element.Attribute("Interface"),
                        (ushort)(int)element.Attribute("Address"), (ushort)(int)element.Attribute("Value"));
                }
            }
        }

        /// <summary>XmlData without the values that only the unit updates (firmware, certificate).</summary>
        public string XmlDataWithoutUpdate
        {
            get
            {
                var root = XElement.Parse(XmlData);
                root.Elements(nameof(FirmwareVersion)).Remove();
                root.Elements(nameof(CertificateID)).Remove();
                return root.ToString(SaveOptions.DisableFormatting);
            }
        }

        public void SetEEPROMSetting(BoardType interfaceType, int interfaceId, ushort address, ushort value)
        {
            var key = Tuple.Create(interfaceType, interfaceId);
            EEPROMInterface eeprom;
            if (!m_eeprom.TryGetValue(key, out eeprom))
                m_eeprom.Add(key, eeprom = new EEPROMInterface(interfaceType, interfaceId));
            eeprom.Settings[address] = value;
        }

        /// <summary>The analog (A2D) value last read at that address of a board.</summary>
        public void SetA2DValue(BoardType interfaceType, int interfaceId, ushort address, ushort value)
        {
            m_a2dValues[Tuple.Create(interfaceType, interfaceId, address)] = value;
        }

        public ushort? GetA2DValue(BoardType interfaceType, int interfaceId, ushort address)
        {
            ushort value;
            return m_a2dValues.TryGetValue(Tuple.Create(interfaceType, interfaceId, address), out value) ? value : (ushort?)null;
        }

        /// <summary>The EEPROM values wanted, board by board.</summary>
        public List<EEPROMInterface> ConstructEepromDescriptor()
        {
            return m_eeprom.Values.ToList();
        }

        public object Clone()
        {
            var clone = new Descriptor { XmlData = XmlData };
            clone.Readers = Readers;
            return clone;
        }

        private static IEnumerable<System.Reflection.PropertyInfo> XmlProperties()
        {
            return typeof(Descriptor).GetProperties().Where(p => p.CanWrite && p.GetSetMethod() != null && p.PropertyType != typeof(ReaderDescriptor[])
                && p.Name != nameof(XmlData) && p.Name != nameof(ExtensionType));
        }

        /// <summary>The type number the Access Manager registered the extension under (not part of XmlData).</summary>
        public byte ExtensionType { get; set; }

        public string ExtensionName => "VertX";

        /// <summary>No picture ships with this extension.</summary>
        public System.Drawing.Image Image => null;

        /// <summary>A unit of this extension at that address, on this descriptor's control port, with the account given and
        /// this descriptor's seed, NAT host and secure mode (039's enroller adds the unit's secure mode from its settings).</summary>
        public Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo GetAddUnitInfo(IPAddress address, string username, string password)
        {
            if (address == null)
                return new Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo { UnitType = ExtensionType, Port = ControlPort };
            return new Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo.VertXAddUnitInfo(new IPEndPoint(address, ControlPort), PhysicalAddress, username, password,
                SharedSeed, TranslatedHostAddress, SecureMode) { UnitType = ExtensionType };
        }

        /// <summary>The unit's address, control port and credentials as this descriptor holds them.</summary>
        public IUnitConnectionInfo ExtractConnectionInfoFromUnitInfo(Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo info)
        {
            return new Lantedor.Synergis.DeviceExtension.VertX.VertXExtensionConnectionInfo(new IPEndPoint(StaticIPAddress, ControlPort), Username, Password,
                SharedSeed, TranslatedHostAddress, SecureMode);
        }

        /// <summary>
        /// The input, output or reader whose UniqueID (attribute or element of the device's XML) is
        /// "Kind_interface_index": the interface board and index on it.
        /// </summary>
        public IDeviceExtensionDevice BuildDeviceFromXml(string xmlData, Type deviceType)
        {
            var root = XElement.Parse(xmlData);
            var parts = ((string)root.Attribute("UniqueID") ?? (string)root.Element("UniqueID") ?? string.Empty).Split('_');
            if (parts.Length != 3)
                throw new FormatException("The device XML names no UniqueID of the form Kind_interface_index.");
            var interfaceId = byte.Parse(parts[1], CultureInfo.InvariantCulture);
            var index = int.Parse(parts[2], CultureInfo.InvariantCulture);
            if (deviceType == typeof(IInput))
            {
                var input = new InputDescriptor(SerialNumber, interfaceId, index);
                BoardType board;
                input.Board = Enum.TryParse(parts[0], out board) ? board : BoardType.Unknown;
                input.NormallyOpen = (bool?)root.Attribute("NormallyOpen") ?? false;
                ESupervisedInput supervised;
                if (Enum.TryParse((string)root.Attribute("Supervised"), out supervised))
                    input.Supervised = supervised;
                return input;
            }
            if (deviceType == typeof(IOutput))
                return new OutputDescriptor(SerialNumber, interfaceId, index) { XmlData = xmlData };
            if (deviceType == typeof(IReader))
                return new ReaderDescriptor(PhysicalAddress, interfaceId, index, (BoardType)Enum.Parse(typeof(BoardType), parts[0]));
            throw new ArgumentException("A VertX unit has no device of type " + deviceType.Name + ".", nameof(deviceType));
        }

        /// <summary>The kind of VertX unit: an Edge EVO controller is an EH400, the others V1000s (not part of XmlData).</summary>
        public byte ExtensionSubType
        {
            get
            {
                return (byte)(IsEdgeEvo ? Lantedor.Synergis.Common.XmlBusinessObjects.MiscAttributes.WiegandExtensionSubType.EH400
                    : Lantedor.Synergis.Common.XmlBusinessObjects.MiscAttributes.WiegandExtensionSubType.V1000);
            }
        }

        // The input editor's reads and writes of board settings (039). The disabled marks and the V1000's
        // local channel values are held on this descriptor while it is edited; XmlData does not carry them.
        private readonly HashSet<Tuple<BoardType, int, ushort>> m_disabledInputs = new HashSet<Tuple<BoardType, int, ushort>>();
        private readonly Dictionary<V1000LocalA2DAddress, byte[]> m_localA2DLimits = new Dictionary<V1000LocalA2DAddress, byte[]>();
        private readonly Dictionary<V1000LocalA2DAddress, bool> m_localA2DDisabled = new Dictionary<V1000LocalA2DAddress, bool>();
        private readonly Dictionary<V1000LocalA2DAddress, byte> m_localDebounce = new Dictionary<V1000LocalA2DAddress, byte>();

        /// <summary>The EEPROM value wanted at that address of a board; false (with the reason) when none is set.</summary>
        public bool TryGetEEPROMSetting(BoardType interfaceType, int interfaceId, ushort address, out ushort value, out string error)
        {
            value = 0;
            error = null;
            EEPROMInterface eeprom;
            if (m_eeprom.TryGetValue(Tuple.Create(interfaceType, interfaceId), out eeprom) && eeprom.Settings.TryGetValue(address, out value))
                return true;
            error = string.Format(CultureInfo.InvariantCulture, "No EEPROM value is set at address {0} of {1} interface {2}.", address, interfaceType, interfaceId);
            return false;
        }

        /// <summary>Sets the EEPROM value and whether the input it belongs to is disabled.</summary>
        public void SetEEPROMSetting(BoardType interfaceType, int interfaceId, ushort address, ushort value, bool disabled)
        {
            SetEEPROMSetting(interfaceType, interfaceId, address, value);
            if (disabled)
                m_disabledInputs.Add(Tuple.Create(interfaceType, interfaceId, address));
            else
                m_disabledInputs.Remove(Tuple.Create(interfaceType, interfaceId, address));
        }

        /// <summary>Whether the setting at that address was written with its input disabled.</summary>
        public bool GetDisabledInputs(BoardType interfaceType, int interfaceId, ushort address)
        {
            return m_disabledInputs.Contains(Tuple.Create(interfaceType, interfaceId, address));
        }

        /// <summary>The analog value last read at that address of a board; false (with the reason) when none was read.</summary>
        public bool TryGetADValue(BoardType interfaceType, int interfaceId, int address, out ushort value, out string error)
        {
            var read = GetA2DValue(interfaceType, interfaceId, (ushort)address);
            value = read ?? 0;
            error = read.HasValue ? null : string.Format(CultureInfo.InvariantCulture, "No analog value was read at address {0} of {1} interface {2}.", address, interfaceType, interfaceId);
            return read.HasValue;
        }

        public bool TryGetLocalA2DLimits(V1000LocalA2DAddress channel, out byte hrul, out byte hrll, out byte lrul, out byte lrll, out bool disabled)
        {
            byte[] limits;
            var found = m_localA2DLimits.TryGetValue(channel, out limits);
            limits = limits ?? new byte[4];
            hrul = limits[0];
            hrll = limits[1];
            lrul = limits[2];
            lrll = limits[3];
            m_localA2DDisabled.TryGetValue(channel, out disabled);
            return found;
        }

        public void SetLocalA2DLimits(V1000LocalA2DAddress channel, byte hrul, byte hrll, byte lrul, byte lrll, bool disabled)
        {
            m_localA2DLimits[channel] = new[] { hrul, hrll, lrul, lrll };
            m_localA2DDisabled[channel] = disabled;
        }

        public bool TryGetLocalDebounce(V1000LocalA2DAddress channel, out byte debounce)
        {
            return m_localDebounce.TryGetValue(channel, out debounce);
        }

        public void SetLocalDebounce(V1000LocalA2DAddress channel, byte debounce)
        {
            m_localDebounce[channel] = debounce;
        }

        // 039's device editors, door commands and tiles: a device with no settings yet, which then takes a device's XML.
        public IInput CreateEmptyInput() => new InputDescriptor(SerialNumber, 0, 0);

        public IOutput CreateEmptyOutput() => new OutputDescriptor(SerialNumber, 0, 0);

        /// <summary>A VertX reader has no settings of its own to edit: none.</summary>
        public IDeviceSpecificXMLFormatter CreateEmptyReader() => null;
    }
}
