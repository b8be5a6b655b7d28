// The unit's codec block (HoneywellUnit.GetCapabilities and DoSetConfig_VideoStream): the video
// standard and one presentation per stream, in stream order, each with its video stream settings.
using System.Xml.Serialization;

namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    public class CodecParams : HoneywellMessage
    {
        public string VideoStandard { get; set; }

        [XmlArrayItem("Presentation")]
        public CodecParamsPresentation[] PresentationList { get; set; }
    }

    public class CodecParamsPresentation
    {
        public CodecParamsPresentationVideoStream VideoStream { get; set; }
    }

    public class CodecParamsPresentationVideoStream
    {
        public CodecParamsPresentationVideoStreamResolution Resolution { get; set; }
        public int FPS { get; set; }
        public CodecParamsPresentationVideoStreamBitRate bitRate { get; set; }
        public CodecParamsPresentationVideoStreamGOP GOP { get; set; }
        public string CompressionRatio { get; set; }
    }

    public class CodecParamsPresentationVideoStreamResolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>
    /// Bitrates in bps; the field the mode does not use is -1.
    /// </summary>
    public class CodecParamsPresentationVideoStreamBitRate
    {
        public string BitRateMode { get; set; }
        public int VideoBitRate { get; set; }
        public int MaxBitRate { get; set; }
    }

    public class CodecParamsPresentationVideoStreamGOP
    {
        public int MaxGOP { get; set; }
    }
}
