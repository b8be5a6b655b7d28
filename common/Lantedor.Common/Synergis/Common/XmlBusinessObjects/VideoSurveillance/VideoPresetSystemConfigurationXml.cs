// Written from its callers in 054 (the initial configuration wizard's camera quality page): the video quality preset
// the system configuration keeps, for the whole system and for each device, as XML.
using System;
using System.IO;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.XmlBusinessObjects.Devices.Constants;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    [Serializable]
    [XmlRoot("VideoPreset")]
    public class VideoPresetSystemConfigurationXml
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(VideoPresetSystemConfigurationXml));

        /// <summary>Images per second.</summary>
        public int FrameRate { get; set; }

        public ResolutionPreset Resolution { get; set; }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                s_serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
