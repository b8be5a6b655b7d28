/*
 * Extends the base unit swap. After the base class exchanges unit-level settings, SwapUnit also
 * moves EEPROM sections between the two units' extension XML. SwapDevices is replaced: each source
 * device is paired with the destination device that has the same type, interface and device
 * number, read from the device XML by DeviceIdentification. Each pair then exchanges its XML,
 * physical name and name. A destination reader at interface 0, number 1 is never paired and is
 * deleted from the datastore. Each step parses SpecificExtensionXml, edits it and writes it back,
 * so SwapUnitEEPROM works on documents the base swap has already changed.
 */
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// Class to swap out data retrieved by an Access Control Unit mass configuration.
    /// </summary>
    public class VertXEdgeToEH400UnitSwapper : VertXUnitSwapper
    {

        #region Protected (Protected) | Internal Classes

        /// <summary>
        /// Identifies a device by type, interface number and device number parsed from its XML, so
        /// devices on two units can be paired by value; -1 marks a number that was not found.
        /// </summary>
        protected internal class DeviceIdentification : IEquatable<DeviceIdentification>
        {
            #region Constructor

            public DeviceIdentification()
            {

            }

            #endregion

            #region Public (Properties)

            protected internal DeviceType DeviceType { get; set; }

            protected internal int InterfaceID { get; set; }

            protected internal int DeviceID { get; set; }

            #endregion

            #region Protected (Methods)

            /// <summary>
            /// A null or empty string throws ArgumentNullException, and text that is not XML throws
            /// from XDocument.Parse. The root element name picks the type, case-insensitively, and
            /// the type picks which direct child holds the device number. Example:
            /// &lt;reader&gt;&lt;InterfaceID&gt;2&lt;/InterfaceID&gt;&lt;ReaderPosition&gt;1&lt;/ReaderPosition&gt;&lt;/reader&gt;
            /// yields Reader, 2, 1.
            /// </summary>
            protected internal static DeviceIdentification Parse(string xmlData)
            {
                if (string.IsNullOrEmpty(xmlData))
                    throw new ArgumentNullException("xmlData");

                DeviceIdentification deviceInformation = new DeviceIdentification()
                {
                    DeviceType = DeviceType.General,
                    InterfaceID = -1,
                    DeviceID = -1
                };

                XDocument xDocument = XDocument.Parse(xmlData, LoadOptions.None);
                DeviceType type;
                string deviceIdDescendantName = string.Empty;

                // A root whose name is no DeviceType member is rejected; a name that parses to a
                // type other than the three handled below is kept but downgraded to General.
                if (xDocument.Root == null || !Enum.TryParse(xDocument.Root.Name.LocalName, true, out type))
                    throw new XmlSchemaException("Badly formed device xml information. " + xDocument);

                deviceInformation.DeviceType = type;

                switch (type)
                {
                    case DeviceType.Reader:
                        deviceIdDescendantName = "ReaderPosition";
                        break;
                    case DeviceType.Input:
                        deviceIdDescendantName = "Input";
                        break;
                    case DeviceType.Output:
                        deviceIdDescendantName = "FunctionCode";
                        break;
                    // The child name stays empty for General, so GetNodeValue returns -1 for
                    // DeviceID; SwapDevices skips General devices anyway.
                    default:
                        deviceInformation.DeviceType = DeviceType.General;
                        break;
                }

                // InterfaceID is read for every type, General included.
                deviceInformation.InterfaceID = GetNodeValue(xDocument, "InterfaceID");
                deviceInformation.DeviceID = GetNodeValue(xDocument, deviceIdDescendantName);

                return deviceInformation;
            }

            /// <summary>
            /// Reads only a direct child of the root, not deeper descendants. Returns -1 when the
            /// root or name is missing, the child is absent, or its text is not an Int32, such as
            /// "abc" or "3000000000".
            /// </summary>
            protected internal static int GetNodeValue(XDocument xDocument, string nodeName)
            {
                int nodeValue = -1;
                XElement element = xDocument.Root != null && !string.IsNullOrEmpty(nodeName) ? xDocument.Root.Element(nodeName) : null;

                int tempInt;
                if (element != null && Int32.TryParse(element.Value, out tempInt))
                {
                    nodeValue = tempInt;
                }

                return nodeValue;
            }

            #endregion

            #region IEquatable<DeviceIdentification> Members

            public bool Equals(DeviceIdentification other)
            {
                //Devices are assumed to be the same across Vertx
                return DeviceType == other.DeviceType && InterfaceID == other.InterfaceID && DeviceID == other.DeviceID;
            }

            public static bool operator ==(DeviceIdentification x, DeviceIdentification y)
            {
                // A null on either side gives false, including two nulls; otherwise the
                // field-by-field Equals decides.
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                    return false;

                return x.Equals(y);
            }

            public static bool operator !=(DeviceIdentification x, DeviceIdentification y)
            {
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                    return false;

                return !x.Equals(y);
            }

            /// <summary>
            /// Null or any object that is not a DeviceIdentification compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                DeviceIdentification other = obj as DeviceIdentification;
                return !ReferenceEquals(other, null) && Equals(other);
            }

            public override int GetHashCode()
            {
                // Sums the three field hashes, so values that are Equal give the same hash.
                // Distinct values can collide: (Reader, 1, 2) and (Reader, 2, 1) both sum the same
                // way.
                return this.DeviceType.GetHashCode() + this.InterfaceID.GetHashCode() + this.DeviceID.GetHashCode();
            }

            #endregion

            public override string ToString()
            {
                // Example: Reader, 2, 1 formats as "[Reader] 2 - 1".
                return String.Format("[{0}] {1} - {2}", DeviceType, InterfaceID, DeviceID);
            }
        }

        #endregion

        #region IAccessControlUnitSwapper Members
        /// <summary>
        /// Swaps unit with provided source unit.
        /// </summary>
        /// <param name="proxy">The current datastore proxy</param>
        /// <param name="sourceUnit">The source unit</param>
        /// <param name="destinationUnit">The destination unit</param>
        public override void SwapUnit(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            // The base swap calls the overridden SwapDevices below and writes both units'
            // SpecificExtensionXml back before the EEPROM pass parses them again.
            base.SwapUnit(proxy, sourceUnit, destinationUnit);
            SwapUnitEEPROM(proxy, sourceUnit, destinationUnit);
        }
        #endregion

        /// <summary>
        /// Replaces the base serial-number rewrite, which is not called here. Device XML is instead
        /// exchanged whole between paired devices.
        /// </summary>
        protected override void SwapDevices(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            // Destination device Guids that are already paired or held aside; each destination
            // device is paired with at most one source device.
            HashSet<Guid> alreadyMatched = new HashSet<Guid>();

            //Get all the devices in the destination unit
            //Save it into DeviceIdentifcation class with corresponding Guid
            //For each new candidate try find a corresponding destination type, interface and deviceId
            //Associate the correspondent identifiers and swap the physical name and entity name

            IBODevice unitLevelInputDevice = null;

            // First pass: finds the destination reader at interface 0, number 1 before any
            // pairing, so it is excluded from every match. If several exist, all are marked as
            // matched and the last one found is the one deleted.
            foreach (Guid destinationDeviceGuid in destinationUnit.Devices)
            {
                IBODevice possibleDestinationDevice = proxy.EntityManager.GetEntity<IBODevice>(destinationDeviceGuid);
                if (possibleDestinationDevice == null)
                {
                    continue;
                }

                // Parse throws on empty or non-XML device data; the exception leaves the unit
                // fields the base swap already changed.
                DeviceIdentification destinationDeviceIdentifcation = DeviceIdentification.Parse(possibleDestinationDevice.XmlData);
                if (destinationDeviceIdentifcation.DeviceType == DeviceType.Reader
                    && destinationDeviceIdentifcation.InterfaceID == 0
                    && destinationDeviceIdentifcation.DeviceID == 1)
                {
                    unitLevelInputDevice = possibleDestinationDevice;
                    alreadyMatched.Add(destinationDeviceGuid);
                }
            }

            // Second pass: for each source device with a recognised type, scan destination devices
            // in list order and take the first unmatched one with equal identity. Example: a
            // source [Reader] 2 - 1 pairs with a destination [Reader] 2 - 1, while a source
            // [Reader] 0 - 1 finds no partner because that destination is already in
            // alreadyMatched.
            foreach (Guid sourceDeviceGuid in sourceUnit.Devices)
            {
                IBODevice sourceDevice = proxy.EntityManager.GetEntity<IBODevice>(sourceDeviceGuid);
                if (sourceDevice == null)
                {
                    continue;
                }

                DeviceIdentification sourceDeviceIdentification = DeviceIdentification.Parse(sourceDevice.XmlData);
                // General source devices are never paired and keep their data.
                if (sourceDeviceIdentification.DeviceType == DeviceType.General)
                {
                    continue;
                }

                IBODevice destinationDevice = null;
                foreach (Guid destinationDeviceGuid in destinationUnit.Devices)
                {
                    if (alreadyMatched.Contains(destinationDeviceGuid))
                    {
                        continue;
                    }

                    IBODevice possibleDestinationDevice = proxy.EntityManager.GetEntity<IBODevice>(destinationDeviceGuid);
                    if (possibleDestinationDevice == null)
                    {
                        continue;
                    }

                    DeviceIdentification destinationDeviceIdentifcation =
                        DeviceIdentification.Parse(
                            possibleDestinationDevice.XmlData);

                    if (destinationDeviceIdentifcation.DeviceType == DeviceType.General)
                    {
                        continue;
                    }

                    // A destination reader at interface 0, number 1 is never paired; it is held
                    // aside and deleted after the loop. It is found in a pass over all
                    // destination devices before this loop, so the early break cannot hide it.
                    if (destinationDeviceIdentifcation.DeviceType == DeviceType.Reader
                        && destinationDeviceIdentifcation.InterfaceID == 0
                        && destinationDeviceIdentifcation.DeviceID == 1)
                    {
                        unitLevelInputDevice = possibleDestinationDevice;
                        alreadyMatched.Add(destinationDeviceGuid);
                        continue;
                    }


                    if (sourceDeviceIdentification.Equals(destinationDeviceIdentifcation))
                    {
                        destinationDevice = possibleDestinationDevice;
                        alreadyMatched.Add(destinationDeviceGuid);
                        break;
                    }
                }

                // Source devices with no partner are left unchanged.
                if (destinationDevice == null)
                {
                    continue;
                }

                // Exchanges XML, physical name and name between the pair, while each device keeps
                // its own Guid.
                string cachedString = destinationDevice.XmlData;
                destinationDevice.XmlData = sourceDevice.XmlData;
                sourceDevice.XmlData = cachedString;

                cachedString = destinationDevice.PhysicalName;
                destinationDevice.PhysicalName = sourceDevice.PhysicalName;
                sourceDevice.PhysicalName = cachedString;

                cachedString = destinationDevice.Name;
                destinationDevice.Name = sourceDevice.Name;
                sourceDevice.Name = cachedString;
            }

            if (unitLevelInputDevice == null)
            {
                return;
            }

            // The held-aside destination reader is removed from the datastore by its Guid.
            proxy.EntityManager.RemoveEntity(unitLevelInputDevice.EntityGuid);
        }

        /// <summary>
        /// Moves EEPROM sections from the destination's extension XML into the source's. A
        /// destination EEPROM of type V100 at interface 0 is merged into the source's Edge EEPROM
        /// at interface 0: their Type values are exchanged and the destination's EvoModules replace
        /// the source's. Every other destination EEPROM is copied into the source and then removed
        /// from the destination.
        /// </summary>
        protected void SwapUnitEEPROM(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            XDocument xmlSource = XDocument.Parse(sourceUnit.SpecificExtensionXml);
            XDocument xmlDestination = XDocument.Parse(destinationUnit.SpecificExtensionXml);

            IEnumerable<XElement> newEepromNodes = xmlDestination.Descendants("EEPROM");
            List<XElement> eepromNodesToRemove = new List<XElement>();

            foreach (XElement newUnitEepromNode in newEepromNodes)
            {
                // Each destination EEPROM must have child elements, including InterfaceID, Type
                // and EvoModules. Otherwise XmlSchemaException stops the swap after the base swap
                // has already changed both units.
                if (!newUnitEepromNode.HasElements)
                {
                    throw new XmlSchemaException("No elements in unit's descriptor for unit " + destinationUnit.Name);
                }

                XElement interfaceIdElement = newUnitEepromNode.Element("InterfaceID");
                XElement typeElement = newUnitEepromNode.Element("Type");
                XElement modulesElement = newUnitEepromNode.Element("EvoModules");

                if (interfaceIdElement == null || typeElement == null || modulesElement == null)
                {
                    throw new XmlSchemaException("No InterfaceID or Type nodes found in unit descriptor for unit " + destinationUnit.Name);
                }

                // Checked inside the loop, so a destination with no EEPROM node never tests the
                // source root.
                if (xmlSource.Root == null)
                {
                    throw new XmlSchemaException("No root found in unit descriptor for unit " + sourceUnit.Name);
                }

                // Ordinal, exact text match: Type "V100" with InterfaceID "0" takes the merge
                // branch, while "V100" at InterfaceID "1", or "v100", takes the copy branch.
                if (String.CompareOrdinal(typeElement.Value, "V100") == 0 && String.CompareOrdinal(interfaceIdElement.Value,"0") == 0)
                {
                    // Picks the first source EEPROM that has children and whose InterfaceID is "0"
                    // and Type is "Edge".
                    XElement oldUnitEepromNode = xmlSource
                        .Descendants("EEPROM")
                        .Select(oldUnitEepromNodeCandidate => new {oldUnitEepromNodeCandidate, oldInterfaceIdElement = oldUnitEepromNodeCandidate.Element("InterfaceID")})
                        .Select(c => new {c, oldTypeElement = c.oldUnitEepromNodeCandidate.Element("Type") })
                        .Where(c => c.c.oldUnitEepromNodeCandidate.HasElements && c.c.oldInterfaceIdElement != null && c.oldTypeElement != null
                                && c.c.oldInterfaceIdElement.Value == "0" && c.oldTypeElement.Value == "Edge")
                        .Select(c => c.c.oldUnitEepromNodeCandidate)
                        .FirstOrDefault();

                    // With no Edge EEPROM to merge into, the destination node is appended to the
                    // source root. Because the node already belongs to xmlDestination, LINQ to XML
                    // adds a copy and the original stays in the destination.
                    if (oldUnitEepromNode == null)
                    {
                        if (xmlSource.Root == null)
                        {
                            throw new XmlSchemaException("No root found in unit descriptor for unit " + sourceUnit.Name);
                        }
                        xmlSource.Root.Add(newUnitEepromNode);
                    }
                    else
                    {
                        // Exchanges Type text: the source EEPROM takes "V100" and the destination
                        // node takes the source's old value, "Edge".
                        XElement oldTypeElement = oldUnitEepromNode.Element("Type");

                        if (oldTypeElement != null)
                        {
                            string oldEdgeBoot = oldTypeElement.Value;
                            oldUnitEepromNode.SetElementValue("Type", typeElement.Value);
                            newUnitEepromNode.SetElementValue("Type", oldEdgeBoot);
                        }

                        // The source's own EvoModules is dropped so that the copy of the
                        // destination's, added next, is the only one.
                        var oldModulesElement = oldUnitEepromNode.Element("EvoModules");
                        if (oldModulesElement != null)
                        {
                            oldModulesElement.Remove(); //remove evo modules node
                        }

                        var oldSettingsElement = oldUnitEepromNode.Element("Settings");
                        if (oldSettingsElement == null)
                        {
                            oldUnitEepromNode.Add(newUnitEepromNode.Element("EvoModules")); //append to end of list when settings node was not found
                        }
                        else
                        {
                            oldSettingsElement.AddBeforeSelf(newUnitEepromNode.Element("EvoModules")); //insert before settings node as order greatly matters here
                        }

                        var newModulesElement = newUnitEepromNode.Element("EvoModules");
                        if (newModulesElement != null)
                        {
                            newModulesElement.RemoveAll(); //source or destination should not touch given this is a 300->400; however, clean this for clearanliness
                        }
                    }
                }
                else
                {
                    // Copy branch: a copy of the destination EEPROM goes into the source root,
                    // before the first direct Name child if there is one, else at the end. The
                    // original is queued for removal from the destination.
                    var oldNameElement = xmlSource.Root.Element("Name");
                    if (oldNameElement == null)
                    {
                        xmlSource.Root.Add(newUnitEepromNode);
                    }
                    else
                    {
                        oldNameElement.AddBeforeSelf(newUnitEepromNode);
                    }
                    eepromNodesToRemove.Add(newUnitEepromNode);
                }
            }

            // Prevents a collection modification exception when actually performing the remove
            // This is needed since we remove unused element from iterator above
            eepromNodesToRemove.ForEach(element => element.Remove());

            // Both edited documents are serialized back. In the merge case the destination keeps
            // its EEPROM node, now with the source's old Type and an empty EvoModules element.
            sourceUnit.SpecificExtensionXml = xmlSource.ToString();
            destinationUnit.SpecificExtensionXml = xmlDestination.ToString();
        }
    }
}
