using System;
using System.Globalization;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors
{
    /// <summary>One output (relay) of an interface board.</summary>
    public class OutputDescriptor : DeviceDescriptor, IOutput
    {
        public OutputDescriptor(string deviceSerial, byte interfaceId, int index)
        {
            DeviceSerial = deviceSerial;
            InterfaceID = interfaceId;
            Index = index;
            UniqueID = "Output_" + interfaceId + "_" + index;
        }

        public byte InterfaceID { get; private set; }

        public int Index { get; private set; }

        /// <summary>A VertX output has no maker-specific settings: null unless set.</summary>
        public string SpecificXmlInfo { get; set; }

        // Read and written by 039's VertX output editor, door and elevator pages, door commands and tiles.
        /// <summary>The board the output is on, as the first part of its UniqueID names it; Unknown when it names none.</summary>
        public BoardType Board { get; set; }

        /// <summary>The output's function code: its index on its board, the target of the unit's output command (037).</summary>
        public int FunctionCode => Index;

        public uint NormalGrantTime { get; set; }

        public uint ExtendedGrantTime { get; set; }

        /// <summary>A VertX output is pulsed by the unit's output command, which the manual unlock sends (037).</summary>
        public bool CanManageManualUnlock => true;

        private XElement m_xml;

        /// <summary>
        /// The device's XML with the output's grant times (attributes of those names). Setting it takes the board,
        /// interface and index from its UniqueID (attribute or element, "Board_interface_index") and the grant times.
        /// </summary>
        public string XmlData
        {
            get
            {
                var root = m_xml == null ? new XElement("Output", new XAttribute("UniqueID", UniqueID)) : new XElement(m_xml);
                root.SetAttributeValue(nameof(NormalGrantTime), NormalGrantTime);
                root.SetAttributeValue(nameof(ExtendedGrantTime), ExtendedGrantTime);
                return root.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                var root = XElement.Parse(value);
                var parts = ((string)root.Attribute("UniqueID") ?? (string)root.Element("UniqueID") ?? string.Empty).Split('_');
                if (parts.Length != 3)
                    throw new FormatException("The device XML names no UniqueID of the form Kind_interface_index.");
                BoardType board;
                Board = Enum.TryParse(parts[0], out board) ? board : BoardType.Unknown;
                InterfaceID = byte.Parse(parts[1], CultureInfo.InvariantCulture);
                Index = int.Parse(parts[2], CultureInfo.InvariantCulture);
                UniqueID = "Output_" + InterfaceID + "_" + Index;
                NormalGrantTime = (uint?)root.Attribute(nameof(NormalGrantTime)) ?? 0;
                ExtendedGrantTime = (uint?)root.Attribute(nameof(ExtendedGrantTime)) ?? 0;
                m_xml = root;
            }
        }

        /// <summary>A VertX output has no settings XML of an interface's maker.</summary>
        public Type GetXmlType(Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType interfaceType) => null;
    }
}
