using System;
using System.IO;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's unit swap: the swapper UnitSwappers picks from the units' extension and sub types (as AccessControlUnitSwapper,
    // the swap tool's entry, asks it; that class is not run here: it needs the VertX descriptors that only 037's server
    // registers), swapping two units of the Directory stand-in.
    public class UnitSwapJobTests
    {
        /// <summary>
        /// The ids are fixed so the XML text and the lookups name the same entities. Each unit
        /// lists its own reader in Devices.
        /// </summary>
        private static readonly Guid OldUnit = new Guid("6d1f6f9e-0a51-4c1e-9d2b-1c0b5e2a7f01");
        private static readonly Guid NewUnit = new Guid("6d1f6f9e-0a51-4c1e-9d2b-1c0b5e2a7f02");
        private static readonly Guid OldReader = new Guid("6d1f6f9e-0a51-4c1e-9d2b-1c0b5e2a7f03");
        private static readonly Guid NewReader = new Guid("6d1f6f9e-0a51-4c1e-9d2b-1c0b5e2a7f04");

        private static DirectoryProxy Connect()
        {
            // A fresh name per call keeps tests that run at the same time from sharing a file.
            var path = Path.Combine(Path.GetTempPath(), "t39-swap-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Directory>" +
                Unit(OldUnit, "Lobby", "127.0.0.1", "S-OLD", OldReader, "10.0.0.5") +
                Unit(NewUnit, "Spare", "127.0.0.2", "S-NEW", NewReader, "10.0.0.9") +
                Device(OldReader, "S-OLD") + Device(NewReader, "S-NEW") +
                "</Directory>");
            // The file is removed even when Load throws, and the tests keep using the proxy after
            // it is gone.
            try { return DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk); }
            finally { File.Delete(path); }
        }

        private static string Unit(Guid id, string name, string address, string serial, Guid device, string staticIp)
        {
            // SpecificExtensionXml is escaped so it fits in an attribute and reads back as a
            // descriptor element holding the static IP. The swap must move that IP with the unit's
            // identity.
            return "<Unit Id=\"" + id + "\" Name=\"" + name + "\" IPAddress=\"" + address + "\" SerialNumber=\"" + serial +
                "\" FirmwareVersion=\"3.7\" Password=\"pass-" + name + "\" Devices=\"" + device + "\"" +
                " SpecificExtensionXml=\"&lt;VertXDescriptor&gt;&lt;StaticIP&gt;" + staticIp + "&lt;/StaticIP&gt;&lt;/VertXDescriptor&gt;\" />";
        }

        private static string Device(Guid id, string serial)
        {
            // A reader's serial lives in its XmlData, so the swap has to rewrite device XML, not
            // just unit attributes.
            return "<Device Id=\"" + id + "\" Name=\"Reader\" XmlData=\"&lt;Device&gt;&lt;SerialNumber&gt;" + serial +
                "&lt;/SerialNumber&gt;&lt;/Device&gt;\" />";
        }

        [Fact]
        public void A_VertX_swap_exchanges_the_units_identity_and_moves_each_devices_serial_to_the_other_unit()
        {
            var proxy = Connect();
            var oldUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(OldUnit);
            var newUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(NewUnit);

            // Both sides have the same sub type, so this is a plain swap, not the edge-to-EH400
            // case tested below.
            var swapper = UnitSwappers.GetUnitSwapper((byte)MiscAttributes.ExtensionTypes.WiegandExtension,
                (byte)MiscAttributes.WiegandExtensionSubType.V1000, (byte)MiscAttributes.WiegandExtensionSubType.V1000);
            swapper.SwapUnit(proxy, oldUnit, newUnit);

            // Name, IP address, serial and the extension's static IP all trade places: the old
            // unit now carries what the spare had, and the other way round.
            Assert.Equal("Spare", oldUnit.Name);
            Assert.Equal("Lobby", newUnit.Name);
            Assert.Equal("127.0.0.2", oldUnit.IPAddress);
            Assert.Equal("S-NEW", oldUnit.SerialNumber);
            Assert.Equal("S-OLD", newUnit.SerialNumber);
            Assert.Contains("10.0.0.9", oldUnit.SpecificExtensionXml);
            // Each reader stays with its unit but takes the other unit's serial.
            Assert.Contains("<SerialNumber>S-NEW</SerialNumber>", proxy.EntityManager.GetEntity<IBODevice>(OldReader).XmlData);
            Assert.Contains("<SerialNumber>S-OLD</SerialNumber>", proxy.EntityManager.GetEntity<IBODevice>(NewReader).XmlData);
            // The push flag is checked on the old unit only.
            Assert.True(oldUnit.PushRegisterValuesOnNextConnect);
        }

        [Fact]
        public void An_edge_unit_going_to_an_EH400_pairs_devices_by_interface_and_number_and_drops_the_EH400s_unit_reader()
        {
            // Devices pair by interface and position. The edge reader at interface 1, position 1
            // matches the destination reader with the same pair, and the two swap names. The
            // destination's unit reader at interface 0 has no partner and is removed.
            Guid edgeReader = Guid.NewGuid(), eh400UnitReader = Guid.NewGuid(), eh400Reader = Guid.NewGuid();
            var path = Path.Combine(Path.GetTempPath(), "t39-edge-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Directory>" +
                EdgeUnit(OldUnit, "Edge", edgeReader.ToString(),
                    "&lt;EEPROM&gt;&lt;InterfaceID&gt;0&lt;/InterfaceID&gt;&lt;Type&gt;Edge&lt;/Type&gt;&lt;EvoModules /&gt;&lt;Settings /&gt;&lt;/EEPROM&gt;") +
                EdgeUnit(NewUnit, "EH400", eh400UnitReader + " " + eh400Reader,
                    "&lt;EEPROM&gt;&lt;InterfaceID&gt;0&lt;/InterfaceID&gt;&lt;Type&gt;V100&lt;/Type&gt;&lt;EvoModules&gt;&lt;Module /&gt;&lt;/EvoModules&gt;&lt;/EEPROM&gt;") +
                Reader(edgeReader, "Front", 1, 1) + Reader(eh400UnitReader, "Unit reader", 0, 1) + Reader(eh400Reader, "Reader 1", 1, 1) +
                "</Directory>");
            DirectoryProxy proxy;
            try { proxy = DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk); }
            finally { File.Delete(path); }
            var source = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(OldUnit);
            var destination = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(NewUnit);

            UnitSwappers.GetUnitSwapper((byte)MiscAttributes.ExtensionTypes.WiegandExtension,
                (byte)MiscAttributes.WiegandExtensionSubType.V1000, (byte)MiscAttributes.WiegandExtensionSubType.EH400)
                .SwapUnit(proxy, source, destination);

            Assert.Equal("Reader 1", proxy.EntityManager.GetEntity<IBODevice>(edgeReader).Name);
            Assert.Equal("Front", proxy.EntityManager.GetEntity<IBODevice>(eh400Reader).Name);
            Assert.Null(proxy.EntityManager.GetEntity<IBODevice>(eh400UnitReader));
            // The source's Edge boot node takes the EH400's type and modules, before its settings.
            var eeprom = System.Xml.Linq.XDocument.Parse(source.SpecificExtensionXml).Root.Element("EEPROM");
            Assert.Equal("V100", (string)eeprom.Element("Type"));
            // Order matters: the element right before Settings must be EvoModules, so the modules
            // are inserted ahead of the existing Settings rather than appended.
            Assert.Equal("EvoModules", ((System.Xml.Linq.XElement)eeprom.Element("Settings").PreviousNode).Name.LocalName);
            // The Module element comes from the destination's EEPROM.
            Assert.NotNull(eeprom.Element("EvoModules").Element("Module"));
        }

        [Fact]
        public void An_edge_unit_going_to_an_EH400_drops_the_EH400s_unit_reader_also_when_it_is_listed_after_the_paired_reader()
        {
            // Same pairing as above, but the destination lists the paired reader before its unit
            // reader and neither unit has an EEPROM. Removal must not depend on the order of
            // Devices.
            Guid edgeReader = Guid.NewGuid(), eh400UnitReader = Guid.NewGuid(), eh400Reader = Guid.NewGuid();
            var path = Path.Combine(Path.GetTempPath(), "t39-edge-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Directory>" +
                EdgeUnit(OldUnit, "Edge", edgeReader.ToString(), "") +
                EdgeUnit(NewUnit, "EH400", eh400Reader + " " + eh400UnitReader, "") +
                Reader(edgeReader, "Front", 1, 1) + Reader(eh400UnitReader, "Unit reader", 0, 1) + Reader(eh400Reader, "Reader 1", 1, 1) +
                "</Directory>");
            DirectoryProxy proxy;
            try { proxy = DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk); }
            finally { File.Delete(path); }

            UnitSwappers.GetUnitSwapper((byte)MiscAttributes.ExtensionTypes.WiegandExtension,
                (byte)MiscAttributes.WiegandExtensionSubType.V1000, (byte)MiscAttributes.WiegandExtensionSubType.EH400)
                .SwapUnit(proxy, proxy.EntityManager.GetEntity<IBOAccessControlUnit>(OldUnit), proxy.EntityManager.GetEntity<IBOAccessControlUnit>(NewUnit));

            Assert.Equal("Front", proxy.EntityManager.GetEntity<IBODevice>(eh400Reader).Name);
            Assert.Null(proxy.EntityManager.GetEntity<IBODevice>(eh400UnitReader));
        }

        private static string EdgeUnit(Guid id, string name, string devices, string eeprom)
        {
            // SerialNumber repeats the name. The escaped EEPROM text goes before the descriptor's
            // Name, and an empty string leaves only Name.
            return "<Unit Id=\"" + id + "\" Name=\"" + name + "\" SerialNumber=\"" + name + "\" Devices=\"" + devices + "\"" +
                " SpecificExtensionXml=\"&lt;VertXDescriptor&gt;" + eeprom + "&lt;Name&gt;" + name + "&lt;/Name&gt;&lt;/VertXDescriptor&gt;\" />";
        }

        private static string Reader(Guid id, string name, int interfaceId, int position)
        {
            // The InterfaceID and ReaderPosition in the device XML are the pair the edge swapper
            // matches on.
            return "<Device Id=\"" + id + "\" Name=\"" + name + "\" XmlData=\"&lt;Reader&gt;&lt;InterfaceID&gt;" + interfaceId +
                "&lt;/InterfaceID&gt;&lt;ReaderPosition&gt;" + position + "&lt;/ReaderPosition&gt;&lt;/Reader&gt;\" />";
        }

        [Fact]
        public void Only_a_V1000_going_to_an_EH400_takes_the_edge_swapper_an_SMC_takes_its_own_and_an_unknown_extension_none()
        {
            byte wiegand = (byte)MiscAttributes.ExtensionTypes.WiegandExtension;
            byte v1000 = (byte)MiscAttributes.WiegandExtensionSubType.V1000;
            byte eh400 = (byte)MiscAttributes.WiegandExtensionSubType.EH400;

            // EH400 on both sides is not the edge case, so the general swapper comes back.
            Assert.IsType<VertXUnitSwapper>(UnitSwappers.GetUnitSwapper(wiegand, eh400, eh400));
            Assert.IsType<SmcUnitSwapper>(UnitSwappers.GetUnitSwapper((byte)MiscAttributes.ExtensionTypes.SMCExtension, v1000, v1000));
            // Extension type 0 matches no swapper and yields null.
            Assert.Null(UnitSwappers.GetUnitSwapper(0, v1000, v1000));
        }
    }
}
