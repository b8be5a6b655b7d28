/*
 * Exchanges the stored identity of two access control units. Selected extension XML values,
 * generic XML, name, firmware version, IP address, serial number and password move between source
 * and destination. SwapUnit checks its arguments and does the XML swaps. It then calls the virtual
 * SwapDevices before swapping serial numbers, and finally flags the source unit to push register
 * values on its next connection. The base SwapDevices rewrites serial-number tags inside each
 * device's XML so that devices follow the exchanged serials.
 */
using Lantedor.Synergis.Common.Epsilon.Module;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// Class to swap out data retrieved by an Access Control Unit mass configuration.
    /// </summary>
    public class VertXUnitSwapper : IAccessControlUnitSwapper
    {
        #region Protected

        /// <summary>
        /// Stored in the source unit's PushRegisterValuesOnNextConnect at the end of SwapUnit; true
        /// here, and subclasses can override it.
        /// </summary>
        protected internal virtual bool PushEEPROMValuesToUnit
        {
            get
            {
                return true;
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
        public virtual void SwapUnit(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            Guard.ArgumentNotNull(sourceUnit, "sourceUnit");
            Guard.ArgumentNotNull(destinationUnit, "destinationUnit");

            // Both documents are parsed before anything is assigned, so invalid extension XML
            // throws while both units are still untouched.
            XDocument sourceXml = XDocument.Parse(sourceUnit.SpecificExtensionXml);
            XDocument destinationXml = XDocument.Parse(destinationUnit.SpecificExtensionXml);

            var extensionXmlNodesToSwap = new List<string>
            {
                "StaticIP",
                "TranslatedHostAddress",
                "Gateway", "NetMask",
                "InternalID",
                "BoardType",
                "AppVersion",
                "SharedSeed",
                "Name",
                "SerialNumber",
                "DiscoveryPort",
                "IsDHCP",
                "DHCPNameResolution",
                "SecureMode",
                "WAPsw",
                "CertificateID"
            };

            // Only the first element of each name in each document is exchanged; a name missing
            // from either side, or with equal values, is left alone.
            sourceXml.SwapNodeValues(destinationXml, extensionXmlNodesToSwap);

            sourceUnit.SpecificExtensionXml = sourceXml.ToString();
            destinationUnit.SpecificExtensionXml = destinationXml.ToString();

            string cachedString = sourceUnit.GenericXml;
            sourceUnit.GenericXml = destinationUnit.GenericXml;
            destinationUnit.GenericXml = cachedString;

            cachedString = sourceUnit.Name;
            sourceUnit.Name = destinationUnit.Name;
            destinationUnit.Name = cachedString;

            cachedString = sourceUnit.FirmwareVersion;
            sourceUnit.FirmwareVersion = destinationUnit.FirmwareVersion;
            destinationUnit.FirmwareVersion = cachedString;

            cachedString = sourceUnit.IPAddress;
            sourceUnit.IPAddress = destinationUnit.IPAddress;
            destinationUnit.IPAddress = cachedString;

            // Must run before the serial-number swap, because SwapDevices builds its search
            // strings from the original serials. Example: with source "A" and destination "B",
            // "<SerialNumber>A</SerialNumber>" in source devices becomes B.
            SwapDevices(proxy, sourceUnit, destinationUnit);

            cachedString = sourceUnit.SerialNumber;
            sourceUnit.SerialNumber = destinationUnit.SerialNumber;
            destinationUnit.SerialNumber = cachedString;

            // A null source password becomes an empty string, so the destination receives an empty
            // secure string rather than null. The source takes the destination's value as it is,
            // null included.
            string cachedUnsecureString = (sourceUnit.Password != null) ? SecureStringUtilities.ToUnsecureString(sourceUnit.Password) : string.Empty;
            sourceUnit.Password = destinationUnit.Password;
            destinationUnit.Password = SecureStringUtilities.ToSecureString(cachedUnsecureString);

            // Only the source unit is flagged; the destination's flag is not set here.
            sourceUnit.PushRegisterValuesOnNextConnect = PushEEPROMValuesToUnit;
        }
        #endregion

        /// <summary>
        /// Plain text replacement of the exact tag string, so a tag with attributes, inner
        /// whitespace or different case is not matched. With equal serial numbers both replacements
        /// change nothing.
        /// </summary>
        protected virtual void SwapDevices(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            string sourceSerialNumber = "<SerialNumber>" + sourceUnit.SerialNumber + "</SerialNumber>";
            string destinationSerialNumber = "<SerialNumber>" + destinationUnit.SerialNumber + "</SerialNumber>";

            foreach (Guid sourceDeviceGuid in sourceUnit.Devices)
            {
                IBODevice device = proxy.EntityManager.GetEntity<IBODevice>(sourceDeviceGuid);
                if (device != null)
                {
                    StringBuilder builder = new StringBuilder(device.XmlData.Replace(sourceSerialNumber, destinationSerialNumber));
                    device.XmlData = builder.ToString();
                }
            }

            foreach (Guid destinationDeviceGuid in destinationUnit.Devices)
            {
                IBODevice device = proxy.EntityManager.GetEntity<IBODevice>(destinationDeviceGuid);
                if (device != null)
                {
                    StringBuilder builder = new StringBuilder(device.XmlData.Replace(destinationSerialNumber, sourceSerialNumber));
                    device.XmlData = builder.ToString();
                }
            }

        }
    }
}
