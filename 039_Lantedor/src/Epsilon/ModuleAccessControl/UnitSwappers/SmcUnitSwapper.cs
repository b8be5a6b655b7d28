/*
 * Exchanges the stored identity of two access control units: extension XML, generic XML, name,
 * firmware version, IP address and serial number are swapped pairwise through one temporary
 * string. Each unit's devices then have their XML rewritten so every DeviceSerial tag names the
 * serial the unit now carries.
 */
using System;
using System.Text;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// Unit swapper for SMC.
    /// </summary>
    public class SmcUnitSwapper : IAccessControlUnitSwapper
    {
        /// <summary>
        /// Swaps the specified proxy datastore to swap units or devices.
        /// </summary>
        /// <param name="proxy">The proxy datastore to swap units or devices.</param>
        /// <param name="sourceUnit">The source unit.</param>
        /// <param name="destinationUnit">The destination unit.</param>
        public void SwapUnit(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            Guard.ArgumentNotNull(sourceUnit, "sourceUnit");
            Guard.ArgumentNotNull(destinationUnit, "destinationUnit");

            string tmp;

            tmp = sourceUnit.SpecificExtensionXml;
            sourceUnit.SpecificExtensionXml = destinationUnit.SpecificExtensionXml;
            destinationUnit.SpecificExtensionXml = tmp;

            tmp = sourceUnit.GenericXml;
            sourceUnit.GenericXml = destinationUnit.GenericXml;
            destinationUnit.GenericXml = tmp;

            tmp = sourceUnit.Name;
            sourceUnit.Name = destinationUnit.Name;
            destinationUnit.Name = tmp;

            tmp = sourceUnit.FirmwareVersion;
            sourceUnit.FirmwareVersion = destinationUnit.FirmwareVersion;
            destinationUnit.FirmwareVersion = tmp;

            tmp = sourceUnit.IPAddress;
            sourceUnit.IPAddress = destinationUnit.IPAddress;
            destinationUnit.IPAddress = tmp;

            StringBuilder sb;

            // Both tags are built before either serial changes, so they hold the original serials;
            // serials "A" and "B" give "<DeviceSerial>A</DeviceSerial>" and
            // "<DeviceSerial>B</DeviceSerial>".
            string oldUnitSerialTag = "<DeviceSerial>" + sourceUnit.SerialNumber + "</DeviceSerial>";
            string newUnitSerialTag = "<DeviceSerial>" + destinationUnit.SerialNumber + "</DeviceSerial>";

            // Only the source serial changes here; tmp keeps the old source serial until the
            // source devices are rewritten, and only then is it given to the destination.
            tmp = sourceUnit.SerialNumber;
            sourceUnit.SerialNumber = destinationUnit.SerialNumber;

            // Devices the entity manager cannot return are skipped. Each tag with the old source
            // serial becomes the destination's original serial, matching the unit's new serial;
            // XML without the tag is left as it was.
            foreach (var deviceGuid in sourceUnit.Devices)
            {
                var device = proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);

                if (device == null)
                    continue;

                // Replace the old serial for new serial in the xml's devices
                sb = new StringBuilder(device.XmlData.Replace(oldUnitSerialTag, newUnitSerialTag));

                device.XmlData = sb.ToString();
            }

            destinationUnit.SerialNumber = tmp;

            // This is the reverse rewrite. String.Replace changes every occurrence, so
            // "<DeviceSerial>B</DeviceSerial>" in any destination device becomes
            // "<DeviceSerial>A</DeviceSerial>".
            foreach (var deviceGuid in destinationUnit.Devices)
            {
                var device = proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);

                if (device == null)
                    continue;

                // Replace the old serial for new serial in the xml's devices
                sb = new StringBuilder(device.XmlData.Replace(newUnitSerialTag, oldUnitSerialTag));

                device.XmlData = sb.ToString();
            }
        }
    }
}
