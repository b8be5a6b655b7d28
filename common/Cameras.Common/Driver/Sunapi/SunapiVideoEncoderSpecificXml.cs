using System;
using System.Xml.Serialization;
using Cameras.Common.Drivers.Sunapi.Video;

namespace Cameras.Common.Driver.Sunapi
{
    /// <summary>
    /// The SUNAPI-only capabilities of a video encoder that have no ParameterType of their own,
    /// serialized into the encoder's vendor-specific caps (PTZ auto run, WiseStream).
    /// </summary>
    [Serializable]
    public class SunapiVideoEncoderSpecificXmlCaps
    {
        public SunapiPtzXmlCaps Ptz { get; set; } = new SunapiPtzXmlCaps();

        public bool WizeStreamSupported { get; set; }
    }

    /// <summary>
    /// The SUNAPI-only settings of a video encoder, serialized into the encoder's vendor-specific
    /// config; the client sends it back changed to set them.
    /// </summary>
    [Serializable]
    public class SunapiVideoEncoderSpecificXmlConfig
    {
        public SunapiPtzXmlConfig Ptz { get; set; } = new SunapiPtzXmlConfig();

        public WiseStreamMode WiseStreamMode { get; set; }
    }

    /// <summary>
    /// PTZ part of the vendor-specific caps: whether auto run works and which modes it offers.
    /// </summary>
    [Serializable]
    public class SunapiPtzXmlCaps
    {
        public bool AutoRunSupported { get; set; }

        public AutoRunCaps SupportedAutoRunParams { get; set; }
    }

    /// <summary>
    /// PTZ part of the vendor-specific config: the channel's auto run setting.
    /// </summary>
    [Serializable]
    public class SunapiPtzXmlConfig
    {
        public AutoRunConfig AutoRunConfig { get; set; }
    }
}
