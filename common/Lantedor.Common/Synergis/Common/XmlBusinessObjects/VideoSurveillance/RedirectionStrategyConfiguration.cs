namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>One network card of a server's advanced redirection: its address and RTSP port, and the streams it serves.</summary>
    public class RedirectionStrategyConfiguration
    {
        public string NetworkCardIPAddress { get; set; }

        public int NetworkCardRtspPort { get; set; }

        public bool LiveEnabled { get; set; }

        public bool PlaybackEnabled { get; set; }

        public bool ExportTricklingEnabled { get; set; }
    }
}
