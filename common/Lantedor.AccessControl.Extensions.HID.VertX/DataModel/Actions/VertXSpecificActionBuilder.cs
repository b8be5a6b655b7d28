/*
 * Converts the two unit-specific query actions to and from a compact XML form. The root element's
 * name chooses the action, and each Item child gives a board type, an interface number and an
 * address. Serialize writes what Deserialize reads, so the two round-trip.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions
{
    /// <summary>
    /// Reads an action's XML: &lt;QueryADValue&gt; or &lt;QueryEEPROM&gt; holding
    /// &lt;Item Type="R2" Interface="1" Address="0x22"/&gt; elements; null for another action.
    /// </summary>
    public static class VertXSpecificActionBuilder
    {
        /// <summary>
        /// Throws on malformed XML, on an unknown Type name and on a missing or non-numeric
        /// attribute. A root with another name still has its items parsed before null is returned.
        /// </summary>
        public static VertXSpecificAction Deserialize(string xml)
        {
            var root = XElement.Parse(xml);
            // The Address "0x22" is read in base 16 as 34, and "34" is read in base 10 as 34, so
            // either spelling gives the same value.
            var query = root.Elements("Item").Select(e => new VertXSpecificAction.InterfaceAndAddress(
                (BoardType)Enum.Parse(typeof(BoardType), (string)e.Attribute("Type")),
                (int)e.Attribute("Interface"),
                Convert.ToUInt16((string)e.Attribute("Address"), ((string)e.Attribute("Address")).StartsWith("0x") ? 16 : 10))).ToList();
            switch (root.Name.LocalName)
            {
                case "QueryADValue":
                    return new QueryADValueAction(query);
                case "QueryEEPROM":
                    return new QueryEEPROMAction(query);
                default:
                    return null;
            }
        }

        /// <summary>The action's XML, as Deserialize reads it (039's VertX input editor sends its A/D query so).</summary>
        public static string Serialize(VertXSpecificAction action)
        {
            var adValue = action as QueryADValueAction;
            var eeprom = action as QueryEEPROMAction;
            if (adValue == null && eeprom == null)
                throw new ArgumentException("Only the A/D value and EEPROM queries have an XML form.", nameof(action));
            var root = new XElement(adValue != null ? "QueryADValue" : "QueryEEPROM",
                (adValue != null ? adValue.Query : eeprom.Query).Select(item => new XElement("Item", new XAttribute("Type", item.InterfaceType),
                    new XAttribute("Interface", item.InterfaceID), new XAttribute("Address", item.Address))));
            // The output has no indentation or line breaks. Address is written as a decimal
            // number, which Deserialize reads back in base 10.
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
