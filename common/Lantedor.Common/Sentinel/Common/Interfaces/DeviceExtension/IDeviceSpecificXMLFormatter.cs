// Written from 039's callers (the SMC reader and output editors, the elevator's advanced page): a device descriptor
// that reads and writes its device's XML.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IDeviceSpecificXMLFormatter
    {
        string XmlData { get; set; }

        // Read by 039's SMC device editors.
        /// <summary>The class of the device's own settings XML on an interface of that kind; null when it has none there.</summary>
        System.Type GetXmlType(Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType interfaceType);
    }
}
