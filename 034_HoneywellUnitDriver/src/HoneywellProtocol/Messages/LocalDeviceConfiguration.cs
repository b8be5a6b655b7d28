// The unit's motion zones (HoneywellUnit.GetCapabilities and DoSetConfig_HardwareMotionDetection):
// one MD entry per zone with its switch, position and size in 1..100 and sensitivity.
using System.Xml.Serialization;

namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    public class LocalDeviceConfiguration : HoneywellMessage
    {
        [XmlArrayItem("MD")]
        public LocalDeviceConfigurationMDLISTMD[] MDLIST { get; set; }
    }

    public class LocalDeviceConfigurationMDLISTMD
    {
        public int MDEN { get; set; }
        public int MDX { get; set; }
        public int MDY { get; set; }
        public int MDW { get; set; }
        public int MDH { get; set; }
        public int MDSEN { get; set; }
    }
}
