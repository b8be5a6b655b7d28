// The unit's identity: its MAC address names the unit (HoneywellUnitDriver.Connect, HoneywellUnit ping).
namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    public class DeviceSettings : HoneywellMessage
    {
        public string MACAddress { get; set; }
    }
}
