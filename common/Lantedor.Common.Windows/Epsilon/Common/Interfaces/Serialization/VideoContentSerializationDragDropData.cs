// Written from its callers in 054 (the video tile content's drag data): what a video tile content is dragged as.
using System;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    [XmlType("VideoContent")]
    public class VideoContentSerializationDragDropData : ContentSerializationDragDropData
    {
        [XmlAttribute("CameraGuid")]
        public Guid CameraGuid { get; set; }

        [XmlAttribute("VideoMode")]
        public VideoMode VideoMode { get; set; }

        /// <summary>The playback position in ticks (playback only).</summary>
        [XmlAttribute("CurrentTime")]
        public long CurrentTime { get; set; }

        [XmlAttribute("IsPaused")]
        public bool IsPaused { get; set; }
    }
}
