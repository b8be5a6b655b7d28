// Written from 039's callers (the Mercury reader settings, the device helper): the settings of a reader on a Mercury
// interface module, kept as the reader descriptor's specific XML.
using Lantedor.AccessControl.Common.Enumerations;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury
{
    public class MercuryReaderSpecificXml
    {
        public MercuryReaderType MercuryReaderType { get; set; }
        public KeypadMode KeypadMode { get; set; }
        public LedDriveMode LedDriveMode { get; set; }
        public bool Secured { get; set; }
        public bool Tracing { get; set; }
        public bool SmartCard { get; set; }
        public int Address { get; set; }
        /// <summary>The OSDP baud rate, in bits per second.</summary>
        public uint BaudRate { get; set; }
        public bool WiegandPulses { get; set; }
        public bool TrimZeroBits { get; set; }
        public bool FormatToNibbleArray { get; set; }
        public bool AllowBidirectionalMagDecode { get; set; }
        public bool AllowNorthernMagDecode { get; set; }
        public bool Casi1WireF2F { get; set; }
        public bool Supervised { get; set; }
        public bool InputsComeFromReader { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryReaderSpecificXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryReaderSpecificXml>(xml);
    }
}
