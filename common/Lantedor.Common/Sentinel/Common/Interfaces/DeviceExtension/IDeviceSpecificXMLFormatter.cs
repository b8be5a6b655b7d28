// Written from 039's callers (the SMC reader and output editors, the elevator's advanced page): a device descriptor
// that reads and writes its device's XML.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IDeviceSpecificXMLFormatter
    {
        string XmlData { get; set; }
    }
}
