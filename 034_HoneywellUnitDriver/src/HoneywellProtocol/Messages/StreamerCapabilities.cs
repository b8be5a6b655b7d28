// What the unit's streamer can do (HoneywellUnit.GetCapabilities): firmware version, resolutions,
// bitrate range in bps, I-frame interval range and the compression qualities it takes.
using System.Xml.Serialization;

namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    /// <summary>
    /// Filled by HoneywellMessage.Deserialize from the unit's reply to
    /// &lt;GetStreamerCapabilities/&gt;.
    /// </summary>
    public class StreamerCapabilities : HoneywellMessage
    {
        public string DevfirmwareVer { get; set; }

        /// <summary>
        /// Each Resolution element inside ResolutionList becomes one entry of the array.
        /// </summary>
        [XmlArrayItem("Resolution")]
        public StreamerCapabilitiesResolution[] ResolutionList { get; set; }

        /// <summary>
        /// XML element names follow the property names, so the unit's elements must be spelled
        /// bitRate and GOP exactly.
        /// </summary>
        public StreamerCapabilitiesBitRate bitRate { get; set; }

        public StreamerCapabilitiesGOP GOP { get; set; }

        [XmlArrayItem("CompQuality")]
        public StreamerCapabilitiesCompQuality[] CompQualityList { get; set; }
    }

    public class StreamerCapabilitiesResolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class StreamerCapabilitiesBitRate
    {
        public int MinBitRate { get; set; }
        public int MaxBitRate { get; set; }
    }

    public class StreamerCapabilitiesGOP
    {
        public int MinGOP { get; set; }
        public int MaxGOP { get; set; }
    }

    public class StreamerCapabilitiesCompQuality
    {
        /// <summary>
        /// The element's text becomes Value, one entry for each CompQuality element.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
